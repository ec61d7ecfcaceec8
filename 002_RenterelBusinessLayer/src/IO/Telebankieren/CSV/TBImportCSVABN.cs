using System;
using System.Text.RegularExpressions;
using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Entities;
using MelriNor;

namespace Renterel.BusinessLayer.IO.Telebankieren.CSV
{
    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: ABN AMRO tekst, tab-gescheiden zonder kopregel: rekening, muntsoort,
    /// transactiedatum (jjjjmmdd), beginsaldo, eindsaldo, rentedatum, bedrag (met teken) en
    /// omschrijving.
    /// </summary>
    public class TBImportCSVABN : TBImportCSV
    {
        #region Constructor

        public TBImportCSVABN(Administratie blRoot) : base(blRoot)
        {
        }

        #endregion //Constructor

        #region Protected Methods

        /// <summary>
        /// Maak de Banktransacties.
        /// </summary>
        protected override BankMutatieCollection MaakBankMutaties(CommonTypes.Entities.BankSettings settings)
        {
            // No header line; rows keep the file order. The description is a row of fixed-width
            // fields, so its spaces are kept.
            return ReadBankMutaties(settings.FileName, "\t", 0, false, false);
        }

        /// <summary>
        /// Maak de Banktransactie uit de String[]
        /// </summary>
        protected override BankMutatie MaakBankMutatie(string[] data)
        {
            BankMutatie bm = new BankMutatie();
            bm.Rek = data[0].Trim();
            bm.ValutaDatum = ToDate(data[2].Trim());
            // The amount carries its sign: a debit is negative, which makes AfBij "af".
            bm.Bedrag = Conversions.StringToDecimal(data[6].Trim(), ',');

            // The description is a row of 32-character fields, each followed by a space. A SEPA
            // description runs on over these fields as /TRTP/.../IBAN/.../NAME/.../REMI/...
            string text = data[7];
            string sepa = "";
            string omschrijving = "";
            for (int i = 0; i < text.Length; i += 33)
            {
                string veld = text.Substring(i, Math.Min(33, text.Length - i));
                sepa += veld.Length == 33 && veld[32] == ' ' ? veld.Substring(0, 32) : veld;
                omschrijving = (omschrijving + " " + veld.Trim()).Trim();
            }
            bm.Description = omschrijving;
            if (sepa.StartsWith("/TRTP/", StringComparison.Ordinal))
            {
                bm.Tgr = Sepa(sepa, "IBAN");
                bm.TgrNaam = Sepa(sepa, "NAME");
                // Without a remittance text the whole description stays.
                string remi = Sepa(sepa, "REMI");
                if (remi.Length > 0)
                    bm.Description = remi;
            }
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

        #endregion //Protected Methods

        #region Private Methods

        /// <summary>
        /// The value after /code/ in a SEPA description, up to the next code; empty when absent.
        /// </summary>
        private static string Sepa(string text, string code)
        {
            Match m = Regex.Match(text, "/" + code + "/(.*?)(?=/(?:TRTP|IBAN|BIC|NAME|REMI|EREF|MARF|CSID|RTRN|ADDR|PURP|ORDP|BENM|ULTC|ULTD)/|$)");
            return m.Success ? m.Groups[1].Value.Trim() : "";
        }

        #endregion //Private Methods
    }
}
