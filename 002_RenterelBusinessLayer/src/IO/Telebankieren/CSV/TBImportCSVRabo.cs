using System;
using System.Globalization;
using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Entities;
using MelriNor;
using Microsoft.VisualBasic.FileIO;

namespace Renterel.BusinessLayer.IO.Telebankieren.CSV
{
    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: Rabo
    /// </summary>
    public class TBImportCSVRabo : TBImportCSV
    {
        #region Constructor

        public TBImportCSVRabo(Administratie blRoot) : base(blRoot)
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
            // The first line is treated as a header and skipped. Rows are inserted at the front,
            // reversing the file order.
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
            bm.Rek = data[0];
            bm.Valuta = data[1];
            bm.ValutaDatum = ToDate(data[2]);
            // AfBij is set after the amount, as it signs the amount: debit "D" is stored negative.
            bm.Bedrag = Conversions.StringToDecimal(data[4], ',');
            bm.AfBij = ToDC(data[3]);
            bm.Tgr = data[5];
            bm.TgrNaam = data[6].Trim();
            // Column 7 is not read; fields 9 and up to 15 must exist or indexing throws.
            bm.Type = data[8].Trim();
            // The six description columns are joined with spaces; Trim removes the spaces left by
            // empty trailing columns.
            string kenmerk = data[10] + " " + data[11] + " " + data[12] + " " + data[13] + " " + data[14] + " " + data[15];
            bm.Description = kenmerk.Trim();
            return bm;
        }

        /// <summary>
        /// Omzetten datum.
        /// Formaat: yyyymmdd
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        protected override Date ToDate(string date)
        {
            return YearFirstToDate(date) ?? base.ToDate(date);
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
                case "D":
                    return "af";

                case "C":
                    return "bij";
            }
            // Any other code gives an empty string, so the amount is signed as a credit.
            return "";
        }

        #endregion //Protected Methods
    }
}
