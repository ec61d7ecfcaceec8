namespace Renterel.BusinessLayer.IO.Telebankieren.TXT
{
    using System.IO;
    using CommonTypes.Entities;
    using Renterel.BusinessLayer.RenterelObjects;
    using MelriNor;

    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: Rabobank ASCII, one record of 278 characters a line: rekening (10), muntsoort (3),
    /// rentedatum jjjjmmdd (8), D/C (1), bedrag met decimale punt (14), tegenrekening (10), naam
    /// (24), boekdatum (8), boekcode (2), budgetcode (6) and six description fields of 32.
    /// </summary>
    public class TBImportAscRabo : TBImportTxt
    {
        public TBImportAscRabo(Administratie blRoot)
            : base(blRoot)
        {
        }

        protected override BankMutatieCollection MaakBankMutaties(CommonTypes.Entities.BankSettings settings)
        {
            return ReadFixedRecords(settings.FileName, 10, 3, 8, 1, 14, 10, 24, 8, 2, 6, 32, 32, 32, 32, 32, 32);
        }

        protected override BankMutatie MaakBankMutatie(string[] data)
        {
            BankMutatie bm = new BankMutatie();
            // The account numbers are filled out with leading zeros.
            bm.Rek = data[0].TrimStart('0');
            bm.ValutaDatum = this.ToDate(data[2]);
            // AfBij is set after the amount, as it signs the amount: debit "D" is stored negative.
            bm.Bedrag = Conversions.StringToDecimal(data[4], '.');
            bm.AfBij = this.ToDC(data[3]);
            bm.Tgr = data[5].TrimStart('0');
            bm.TgrNaam = data[6];
            bm.Description = string.Join(" ", data, 10, 6).Trim();
            return bm;
        }

        /// <summary>
        /// OK when the first line is a record of 278 characters.
        /// </summary>
        protected override FileTestResult TestFile(string fileName)
        {
            using (StreamReader sr = new StreamReader(fileName))
            {
                string s = sr.ReadLine();
                return s != null && s.Length == 278 ? FileTestResult.OK : FileTestResult.Error;
            }
        }

        /// <summary>
        /// Formaat: yyyyMMdd.
        /// </summary>
        protected override Date ToDate(string date)
        {
            return YearFirstToDate(date) ?? base.ToDate(date);
        }
    }
}
