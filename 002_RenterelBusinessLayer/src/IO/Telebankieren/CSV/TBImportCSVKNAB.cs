using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Entities;
using MelriNor;

namespace Renterel.BusinessLayer.IO.Telebankieren.CSV
{
    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: KNAB puntkommagescheiden: a "KNAB EXPORT" line and a header line, then
    /// Rekeningnummer, Transactiedatum (dd-mm-jjjj), Valutacode, CreditDebet (C/D), Bedrag,
    /// Tegenrekeningnummer, Tegenrekeninghouder, Valutadatum, Betaalwijze, Omschrijving, ...;
    /// the newest line comes first.
    /// </summary>
    public class TBImportCSVKNAB : TBImportCSV
    {
        #region Constructor

        public TBImportCSVKNAB(Administratie blRoot) : base(blRoot)
        {
        }

        #endregion //Constructor

        #region Protected Methods

        /// <summary>
        /// Maak de Banktransacties.
        /// </summary>
        protected override BankMutatieCollection MaakBankMutaties(CommonTypes.Entities.BankSettings settings)
        {
            // The first two lines, "KNAB EXPORT" and the column headers, are skipped; the oldest
            // line comes first.
            return ReadBankMutaties(settings.FileName, ";", 2, true);
        }

        /// <summary>
        /// Maak de Banktransactie uit de String[]
        /// </summary>
        protected override BankMutatie MaakBankMutatie(string[] data)
        {
            BankMutatie bm = new BankMutatie();
            bm.Rek = data[0];
            // dd-mm-jjjj, which the base conversion reads.
            bm.ValutaDatum = ToDate(data[1]);
            // AfBij is set after the amount, as it signs the amount: a debit is stored negative.
            bm.Bedrag = Conversions.StringToDecimal(data[4], ',');
            bm.AfBij = ToDC(data[3]);
            bm.Tgr = data[5];
            bm.TgrNaam = data[6].Trim();
            bm.Description = data[9].Trim();
            return bm;
        }

        #endregion //Protected Methods
    }
}
