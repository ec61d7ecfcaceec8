namespace Renterel.BusinessLayer.IO.Telebankieren.TXT
{
    using System.IO;
    using CommonTypes.Entities;
    using Renterel.BusinessLayer.RenterelObjects;
    using MelriNor;

    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: ING (Postbank) Girotel ASCII, the fields of the Girotel kommagescheiden layout in
    /// fixed widths, one record a line: rekening (10), boekdatum jjjjmmdd (8), mutatiesoort (2),
    /// tegenrekening (10), naam (32), bedrag met decimale komma (13), A (af) of B (bij) (1) and
    /// five mededelingen fields of 32.
    /// </summary>
    public class TBImportAscING : TBImportTxt
    {
        public TBImportAscING(Administratie blRoot)
            : base(blRoot)
        {
        }

        protected override BankMutatieCollection MaakBankMutaties(CommonTypes.Entities.BankSettings settings)
        {
            return ReadFixedRecords(settings.FileName, 10, 8, 2, 10, 32, 13, 1, 32, 32, 32, 32, 32);
        }

        protected override BankMutatie MaakBankMutatie(string[] data)
        {
            BankMutatie bm = new BankMutatie();
            bm.Rek = data[0];
            bm.ValutaDatum = this.ToDate(data[1]);
            bm.Tgr = data[3];
            bm.TgrNaam = data[4];
            // AfBij is set after the amount, as it signs the amount: "A" is stored negative.
            bm.Bedrag = Conversions.StringToDecimal(data[5], ',');
            bm.AfBij = this.ToDC(data[6]);
            bm.Description = string.Join(" ", data, 7, 5).Trim();
            return bm;
        }

        /// <summary>
        /// OK when the first line reaches the af/bij position and holds A or B there.
        /// </summary>
        protected override FileTestResult TestFile(string fileName)
        {
            using (StreamReader sr = new StreamReader(fileName))
            {
                string s = sr.ReadLine();
                return s != null && s.Length > 75 && (s[75] == 'A' || s[75] == 'B') ? FileTestResult.OK : FileTestResult.Error;
            }
        }

        /// <summary>
        /// Formaat: yyyyMMdd.
        /// </summary>
        protected override Date ToDate(string date)
        {
            return YearFirstToDate(date) ?? base.ToDate(date);
        }

        /// <summary>
        /// A (af) or B (bij); anything else gives an empty string.
        /// </summary>
        protected override string ToDC(string data)
        {
            switch (data)
            {
                case "A":
                    return "af";
                case "B":
                    return "bij";
                default:
                    return "";
            }
        }
    }
}
