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
    /// Formaat: ING
    /// </summary>
    public class TBImportCSVING : TBImportCSV
    {
        #region Constructor

        public TBImportCSVING(Administratie blRoot) : base(blRoot)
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
            // Every line, including the first, becomes a mutation; the file is expected to have no
            // header row. Rows are appended, so the collection keeps the file order.
            return ReadBankMutaties(settings.FileName, ",", 0, false);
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
            bm.ValutaDatum = ToDate(data[1]);
            bm.TypeCode = data[2].Trim();
            // Columns 3, 6 and 9 are not read; each row needs at least 12 fields.
            bm.Tgr = data[4];
            bm.TgrNaam = data[5].Trim();
            // The amount is in column 7 and the debit/credit indicator in column 8; AfBij is set
            // after the amount, as it signs the amount: a debit is stored negative.
            bm.Bedrag = Conversions.StringToDecimal(data[7], ',');
            bm.AfBij = ToDC(data[8]);
            bm.Description = data[10].Trim();
            bm.Valuta = data[11];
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
                // Both the full words and their first letters are accepted, in any case.
                case "AF":
                case "A":
                    return "af";

                case "BIJ":
                case "B":
                    return "bij";
            }
            // An unknown value gives an empty string and the amount is then stored positive.
            return "";
        }

        #endregion //Protected Methods
    }
}
