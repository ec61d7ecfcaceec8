/*
 * Adapts the shared MT940 importer to the ING layout: it reads the :25: account without its
 * trailing currency, splits :61: transaction lines into date, signed amount, type and reference,
 * and recognises a file by its third line.
 */
using System;
using System.IO;
using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Entities;
using MelriNor;

namespace Renterel.BusinessLayer.IO.Telebankieren.MT940
{
    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: ING
    /// </summary>
    public class TBImportMT940ING : TBImportMT940
    {
        #region Constructor

        public TBImportMT940ING(Administratie blRoot) : base(blRoot)
        {
        }

        #endregion //Constructor

        #region Protected Methods

        /// <summary>
        /// Removes the four-character tag and strips leading zeros from the account; ING writes the
        /// currency after the IBAN (NL69INGB0123456789EUR), which is dropped. bm may be null.
        /// </summary>
        protected override void Process25(string line, BankMutatie bm)
        {
            string rek = System.Text.RegularExpressions.Regex.Replace(line.Substring(4, line.Length - 4).Trim(), "[A-Z]{3}$", "");
            if (bm != null)
                bm.Rek = rek.TrimStart("0".ToCharArray());
        }

        /// <summary>
        /// Fills bm from a :61: line; bm is dereferenced here, so unlike in Process25 it must not
        /// be null.
        /// </summary>
        protected override void Process61(string line, BankMutatie bm)
        {
            // The optional entry date mmdd after the value date yymmdd is dropped.
            if (char.IsDigit(line[10]))
                line = line.Remove(10, 4);
            string date = line.Substring(4, 6);
            string dc = ToDC(line.Substring(10, 1));
            // Once the entry date is removed, index 10 holds the debit/credit mark and the amount
            // starts at 11; the first N after it opens the type, so for :61:230115D12,50N... the
            // amount is 12,50.
            int nPos = line.IndexOf("N", 11, StringComparison.OrdinalIgnoreCase);
            string bedrag = line.Substring(11, line.Substring(11).Length - line.Substring(nPos).Length);
            // The type is the three characters from the N on; the rest of the line becomes the
            // reference.
            string type = line.Substring(nPos, 3);
            string kenmerk = line.Substring(nPos + 3);

            bm.ValutaDatum = ToDate(date);
            // The amount uses a comma as decimal separator and is negated only when ToDC gives af.
            if (dc == "af")
                bm.Bedrag = -Conversions.StringToDecimal(bedrag, ',');
            else
                bm.Bedrag = Conversions.StringToDecimal(bedrag, ',');
            bm.Type = type;
            bm.TypeCode = MaakTypeCode(bm.Type);
            bm.Kenmerk = kenmerk;
        }

        protected override bool TestFile(string fileName)
        {
            bool foundABN = false;

            using (StreamReader sr = new StreamReader(fileName))
            {
                int line = 0;
                while (true)
                {
                    string s = sr.ReadLine();
                    // Accepted only when the third line starts with 940, in any case; the fourth
                    // read stops the loop with false.
                    if (line == 2 && s != null && s.StartsWith("940", StringComparison.OrdinalIgnoreCase))
                    {
                        foundABN = true;
                        break;
                    }
                    if (line > 2 && !foundABN)
                    {
                        foundABN = false;
                        break;
                    }
                    line++;
                }
            }
            return foundABN;
        }

        #endregion //Protected Methods
    }
}
