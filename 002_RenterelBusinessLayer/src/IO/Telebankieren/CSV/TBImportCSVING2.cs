using System;
using System.Globalization;
using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Entities;
using MelriNor;
using Microsoft.VisualBasic.FileIO;
using DateTime = System.DateTime;

namespace Renterel.BusinessLayer.IO.Telebankieren.CSV
{
    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: ING
    /// </summary>
    public class TBImportCSVING2 : TBImportCSV
    {
        #region Constructor

        public TBImportCSVING2(Administratie blRoot) : base(blRoot)
        {
        }

        #endregion //Constructor

        #region Public Methods

        #endregion //Public Methods

        #region Protected Methods

        /// <summary>
        /// Maak de Banktransacties.
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        protected override BankMutatieCollection MaakBankMutaties(CommonTypes.Entities.BankSettings settings)
        {
            // The first line holds the column headers and is skipped. Each row is inserted at the
            // front, so the collection ends up in the reverse of the file order.
            return ReadBankMutaties(settings.FileName, ",", 1, true);
        }

        /// <summary>
        /// Maak de Banktransactie uit de String[]
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected override BankMutatie MaakBankMutatie(string[] data)
        {
            BankMutatie bm = new BankMutatie();
            bm.ValutaDatum = ToDate(data[0]);
            bm.TgrNaam = data[1].Trim();
            bm.Rek = data[2];
            bm.Tgr = data[3];
            bm.TypeCode = data[4].Trim();
            // AfBij is set after the amount, as it signs the amount: a debit is stored negative.
            bm.Bedrag = Conversions.StringToDecimal(data[6], ',');
            bm.AfBij = ToDC(data[5]);
            bm.Type = data[7].Trim();
            bm.Description = data[8].Trim();
            return bm;
        }

        /// <summary>
        /// Omzetten datum.
        /// Formaat: dd-mm-yyyy
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        protected override Date ToDate(string date)
        {
            // Expects dd-mm-yyyy with one separator character at positions 2 and 5, e.g.
            // "31-12-2013" becomes "31", "12", "2013"; a shorter string throws.
            string day = date.Substring(0, 2);
            string month = date.Substring(3, 2);
            string year = date.Substring(6, 4);

            // The parts are joined as ddmmyyyy before conversion; if that fails the base class
            // gets the original string.
            DateTime? dt = Conversions.StringToDate(day + month + year);
            if (dt.HasValue)
                return new Date(dt.Value);

            return base.ToDate(date);
        }

        /// <summary>
        /// Af of Bij.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected override string ToDC(string data)
        {
            switch (data.ToUpper(CultureInfo.InvariantCulture))
            {
                case "AF":
                    return "af";

                case "BIJ":
                    return "bij";
            }
            // Any value other than AF or BIJ, in any case, yields an empty string, which the
            // amount is then signed as a credit.
            return "";
        }

        #endregion //Protected Methods
    }
}
