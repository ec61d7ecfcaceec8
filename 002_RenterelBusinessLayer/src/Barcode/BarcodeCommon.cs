/*
 * Holds raw data and an error list for derived barcode types. Error appends the message and then
 * throws, so the list keeps every reported error while the caller stops at the first one.
 */
using System;
using System.Collections.Generic;

namespace Renterel.BusinessLayer.Barcode
{
    abstract class BarcodeCommon
    {
        protected string Raw_Data = "";
        protected List<string> _Errors = new List<string>();

        public string RawData
        {
            get { return Raw_Data; }
        }
        public List<string> Errors
        {
            get { return _Errors; }
        }

        public void Error(string ErrorMessage)
        {
            _Errors.Add(ErrorMessage);
            throw new Exception(ErrorMessage);
        }

        public bool IsNumeric(string input)
        {
            try
            {
                int i = 0;
                // "-5" passes through the parse. "12345678901" overflows Int32 but passes the
                // digit loop. An empty string yields true.
                if (!Int32.TryParse(input, out i))
                    foreach (char c in input)
                        if (!char.IsDigit(c))
                            return false;

                return true;
            }
            catch
            {
                // Null input ends up here, because looping over a null string throws.
                return false;
            }
        }
    }
}
