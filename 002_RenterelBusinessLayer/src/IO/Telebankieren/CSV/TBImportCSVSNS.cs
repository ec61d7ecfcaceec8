using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Entities;
using MelriNor;

namespace Renterel.BusinessLayer.IO.Telebankieren.CSV
{
    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: SNS en ASN kommagescheiden zonder kopregel, 19 velden: boekingsdatum
    /// (dd-mm-jjjj), rekening, tegenrekening, naam tegenrekening, adres, postcode, plaats,
    /// valutasoort rekening, saldo voor mutatie, valutasoort mutatie, bedrag (met teken),
    /// journaaldatum, valutadatum, interne en globale transactiecode, volgnummer,
    /// betalingskenmerk, omschrijving (tussen enkele quotes) en afschriftnummer.
    /// </summary>
    public class TBImportCSVSNS : TBImportCSV
    {
        #region Constructor

        public TBImportCSVSNS(Administratie blRoot) : base(blRoot)
        {
        }

        #endregion //Constructor

        #region Protected Methods

        /// <summary>
        /// The field separator of the layout.
        /// </summary>
        protected virtual string Delimiter
        {
            get { return ","; }
        }

        /// <summary>
        /// Maak de Banktransacties.
        /// </summary>
        protected override BankMutatieCollection MaakBankMutaties(CommonTypes.Entities.BankSettings settings)
        {
            // No header line; rows keep the file order.
            return ReadBankMutaties(settings.FileName, Delimiter, 0, false);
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
            bm.Tgr = data[2];
            bm.TgrNaam = data[3].Trim();
            // The amount carries its sign: a debit is negative, which makes AfBij "af".
            bm.Bedrag = Conversions.StringToDecimal(data[10], ',');
            // The description sits between single quotes, which do not keep a separator in it
            // together: the fields between the payment reference and the statement number are
            // joined again.
            bm.Description = string.Join(Delimiter, data, 17, data.Length - 18).Trim().Trim('\'').Trim();
            return bm;
        }

        #endregion //Protected Methods
    }
}
