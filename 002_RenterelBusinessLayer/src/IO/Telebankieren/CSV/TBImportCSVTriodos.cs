using System.Globalization;
using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Entities;
using MelriNor;

namespace Renterel.BusinessLayer.IO.Telebankieren.CSV
{
    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: Triodos kommagescheiden zonder kopregel: datum (dd-mm-jjjj), rekening, bedrag
    /// (1.234,56), Debet/Credit, naam, tegenrekening, code en omschrijving.
    /// </summary>
    public class TBImportCSVTriodos : TBImportCSV
    {
        #region Constructor

        public TBImportCSVTriodos(Administratie blRoot) : base(blRoot)
        {
        }

        #endregion //Constructor

        #region Protected Methods

        /// <summary>
        /// Maak de Banktransacties.
        /// </summary>
        protected override BankMutatieCollection MaakBankMutaties(CommonTypes.Entities.BankSettings settings)
        {
            // No header line; rows keep the file order.
            return ReadBankMutaties(settings.FileName, ",", 0, false);
        }

        /// <summary>
        /// Maak de Banktransactie uit de String[]
        /// </summary>
        protected override BankMutatie MaakBankMutatie(string[] data)
        {
            BankMutatie bm = new BankMutatie();
            // dd-mm-jjjj, which the base conversion reads.
            bm.ValutaDatum = ToDate(data[0]);
            bm.Rek = data[1];
            // The dots are thousands separators. AfBij is set after the amount, as it signs the
            // amount: a debit is stored negative.
            bm.Bedrag = Conversions.StringToDecimal(data[2].Replace(".", ""), ',');
            bm.AfBij = ToDC(data[3]);
            bm.TgrNaam = data[4].Trim();
            // An IBAN comes after the BIC of its bank, separated by a space.
            string[] tgr = data[5].Trim().Split(' ');
            bm.Tgr = tgr[tgr.Length - 1];
            bm.Description = data[7].Trim();
            return bm;
        }

        /// <summary>
        /// Af of Bij: Debet or Credit; any other value gives an empty string.
        /// </summary>
        protected override string ToDC(string data)
        {
            switch (data.ToUpper(CultureInfo.InvariantCulture))
            {
                case "DEBET":
                    return "af";

                case "CREDIT":
                    return "bij";
            }
            return "";
        }

        #endregion //Protected Methods
    }
}
