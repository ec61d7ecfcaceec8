using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Entities;
using MelriNor;

namespace Renterel.BusinessLayer.IO.Telebankieren.CSV
{
    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: Rabobank CSV versie 2: a header line, then IBAN/BBAN, Munt, BIC, Volgnr, Datum
    /// (jjjj-mm-dd), Rentedatum, Bedrag (met teken), Saldo na trn, Tegenrekening IBAN/BBAN, Naam
    /// tegenpartij, ..., Omschrijving-1 to -3 in columns 19 to 21; the oldest line comes first.
    /// </summary>
    public class TBImportCSVRabo2 : TBImportCSV
    {
        #region Constructor

        public TBImportCSVRabo2(Administratie blRoot) : base(blRoot)
        {
        }

        #endregion //Constructor

        #region Protected Methods

        /// <summary>
        /// Maak de Banktransacties.
        /// </summary>
        protected override BankMutatieCollection MaakBankMutaties(CommonTypes.Entities.BankSettings settings)
        {
            // The first line holds the column headers; rows keep the file order.
            return ReadBankMutaties(settings.FileName, ",", 1, false);
        }

        /// <summary>
        /// Maak de Banktransactie uit de String[]
        /// </summary>
        protected override BankMutatie MaakBankMutatie(string[] data)
        {
            BankMutatie bm = new BankMutatie();
            bm.Rek = data[0];
            // The date is jjjj-mm-dd, which the base conversion reads.
            bm.ValutaDatum = ToDate(data[4]);
            // The amount carries its sign, e.g. "-12,50": a debit is negative, which makes AfBij "af".
            bm.Bedrag = Conversions.StringToDecimal(data[6], ',');
            bm.Tgr = data[8];
            bm.TgrNaam = data[9].Trim();
            bm.Description = (data[19] + " " + data[20] + " " + data[21]).Trim();
            return bm;
        }

        #endregion //Protected Methods
    }
}
