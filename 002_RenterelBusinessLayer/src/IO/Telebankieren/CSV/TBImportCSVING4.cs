using System.Globalization;
using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Entities;
using MelriNor;

namespace Renterel.BusinessLayer.IO.Telebankieren.CSV
{
    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: ING puntkommagescheiden (december 2020): a header line, then Datum (jjjjmmdd),
    /// Naam / Omschrijving, Rekening, Tegenrekening, Code, Af Bij, Bedrag (EUR), Mutatiesoort,
    /// Mededelingen, Saldo na mutatie and Tag; the newest line comes first.
    /// </summary>
    public class TBImportCSVING4 : TBImportCSV
    {
        #region Constructor

        public TBImportCSVING4(Administratie blRoot) : base(blRoot)
        {
        }

        #endregion //Constructor

        #region Protected Methods

        /// <summary>
        /// Maak de Banktransacties.
        /// </summary>
        protected override BankMutatieCollection MaakBankMutaties(CommonTypes.Entities.BankSettings settings)
        {
            // The first line holds the column headers; the oldest line comes first.
            return ReadBankMutaties(settings.FileName, ";", 1, true);
        }

        /// <summary>
        /// Maak de Banktransactie uit de String[]
        /// </summary>
        protected override BankMutatie MaakBankMutatie(string[] data)
        {
            BankMutatie bm = new BankMutatie();
            bm.ValutaDatum = ToDate(data[0]);
            bm.TgrNaam = data[1].Trim();
            bm.Rek = data[2];
            bm.Tgr = data[3];
            // AfBij is set after the amount, as it signs the amount: a debit is stored negative.
            bm.Bedrag = Conversions.StringToDecimal(data[6], ',');
            bm.AfBij = ToDC(data[5]);
            bm.Description = data[8].Trim();
            return bm;
        }

        /// <summary>
        /// Omzetten datum.
        /// Formaat: yyyymmdd
        /// </summary>
        protected override Date ToDate(string date)
        {
            return YearFirstToDate(date) ?? base.ToDate(date);
        }

        /// <summary>
        /// Af of Bij; any other value gives an empty string.
        /// </summary>
        protected override string ToDC(string data)
        {
            switch (data.ToUpper(CultureInfo.InvariantCulture))
            {
                case "AF":
                    return "af";

                case "BIJ":
                    return "bij";
            }
            return "";
        }

        #endregion //Protected Methods
    }
}
