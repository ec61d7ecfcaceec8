using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Entities;
using MelriNor;

namespace Renterel.BusinessLayer.IO.Telebankieren.MT940
{
    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: SWIFT MT940. Each :61: line starts a mutation; the statement's :25: account,
    /// :28C: statement number, :60F: currency, the :86: text that follows the :61: and the :62F:
    /// statement date are added to it. The bank formats override Process25, Process61 and
    /// TestFile.
    /// </summary>
    public class TBImportMT940 : TBImport
    {
        // Subfield codes of a structured :86: text (/CODE/value/CODE/value...).
        private static readonly string[] Codes86 = { "TRTP", "CNTP", "IBAN", "BIC", "NAME", "REMI", "EREF", "MARF", "CSID", "BENM", "ORDP", "PREF", "RTRN", "ULTC", "ULTD", "PURP", "ISDT", "ADDR", "FEES" };

        #region Constructor

        public TBImportMT940(Administratie blRoot) : base(blRoot)
        {
        }

        #endregion //Constructor

        #region Protected Methods

        /// <summary>
        /// Maak de Banktransacties. A field runs from its ":tag:" line up to the next tag line;
        /// the lines before the first tag and after a "-" end-of-message line are headers.
        /// </summary>
        protected override BankMutatieCollection MaakBankMutaties(CommonTypes.Entities.BankSettings settings)
        {
            BankMutatieCollection bms = new BankMutatieCollection();
            if (!TestFile(settings.FileName))
            {
                bms.Status = BankMutatie.BankMutatiesStatus.FileError;
                return bms;
            }

            List<List<string>> fields = new List<List<string>>();
            List<string> field = null;
            foreach (string line in System.IO.File.ReadAllLines(settings.FileName))
            {
                if (Regex.IsMatch(line, @"^:\d{2}[A-Z]?:"))
                    fields.Add(field = new List<string> { line.TrimEnd() });
                else if (line.StartsWith("-", StringComparison.Ordinal))
                    field = null;
                else if (field != null && line.Trim().Length > 0)
                    field.Add(line.TrimEnd());
            }

            string line25 = null;
            string valuta = null;
            int volgNr = 0;
            BankMutatie bm = null;
            List<BankMutatie> statement = new List<BankMutatie>();
            foreach (List<string> f in fields)
            {
                string line = f[0];
                string tag = line.Substring(1, line.IndexOf(':', 1) - 1);
                string value = line.Substring(tag.Length + 2);
                switch (tag)
                {
                    case "20":
                        // A new statement: the next :86: cannot belong to the last mutation.
                        bm = null;
                        statement.Clear();
                        break;
                    case "25":
                        line25 = line;
                        break;
                    case "28":
                    case "28C":
                        volgNr = Conversions.StringToInt(value.Split('/')[0]);
                        break;
                    case "60F":
                    case "60M":
                        // D/C mark, date yymmdd, currency, amount.
                        if (value.Length >= 10)
                            valuta = value.Substring(7, 3);
                        break;
                    case "61":
                        bm = new BankMutatie();
                        bm.Valuta = valuta;
                        bm.VolgNr = volgNr;
                        if (line25 != null)
                            Process25(line25, bm);
                        Process61(line, bm);
                        // The second line holds the contra account, optionally followed by its
                        // name.
                        if (f.Count > 1 && string.IsNullOrEmpty(bm.Tgr))
                        {
                            string[] parts = f[1].Trim().Split(new char[] { ' ' }, 2);
                            bm.Tgr = parts[0];
                            if (parts.Length > 1)
                                bm.TgrNaam = parts[1].Trim();
                        }
                        bms.Add(bm);
                        statement.Add(bm);
                        break;
                    case "86":
                        if (bm != null)
                        {
                            f[0] = value;
                            Process86(f, bm);
                        }
                        break;
                    case "62F":
                    case "62M":
                        // The closing balance date is the statement date of its mutations.
                        Date afschriftDatum = value.Length >= 7 ? ToDate(value.Substring(1, 6)) : null;
                        foreach (BankMutatie s in statement)
                            s.AfschriftDatum = afschriftDatum;
                        statement.Clear();
                        bm = null;
                        break;
                }
            }
            return bms;
        }

        /// <summary>
        /// :25: rekeningnummer. The account follows the four-character tag.
        /// </summary>
        protected virtual void Process25(string line, BankMutatie bm)
        {
            if (bm != null)
                bm.Rek = line.Substring(4).Trim();
        }

        /// <summary>
        /// :61: mutatie: value date yymmdd, an optional entry date mmdd, the mark D, C, RD or RC,
        /// an optional funds code, the amount with a decimal comma, the type (N, F or S and three
        /// characters) and the reference. A debit is stored negative.
        /// </summary>
        protected virtual void Process61(string line, BankMutatie bm)
        {
            Match m = Regex.Match(line, @"^:61:(\d{6})(\d{4})?(R?[CD])[A-Z]?(\d+,\d*)([NFS][A-Z0-9]{3})(.*)$");
            if (!m.Success)
                return;
            bm.ValutaDatum = ToDate(m.Groups[1].Value);
            decimal bedrag = Conversions.StringToDecimal(m.Groups[4].Value, ',');
            bm.Bedrag = ToDC(m.Groups[3].Value) == "af" ? -bedrag : bedrag;
            bm.Type = m.Groups[5].Value;
            bm.TypeCode = MaakTypeCode(bm.Type);
            bm.Kenmerk = m.Groups[6].Value.Trim();
        }

        /// <summary>
        /// Accepts a file with a :20: and a :25: line.
        /// </summary>
        protected virtual bool TestFile(string fileName)
        {
            bool found20 = false;
            bool found25 = false;
            foreach (string line in System.IO.File.ReadLines(fileName))
            {
                found20 |= line.StartsWith(":20:", StringComparison.Ordinal);
                found25 |= line.StartsWith(":25:", StringComparison.Ordinal);
                if (found20 && found25)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Omzetten datum.
        /// Formaat: yymmdd
        /// </summary>
        protected override Date ToDate(string date)
        {
            System.DateTime dt;
            if (System.DateTime.TryParseExact(date, "yyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                return new Date(dt);
            return base.ToDate(date);
        }

        /// <summary>
        /// The type code is the bank's transaction code after the N, F or S of the SWIFT type.
        /// </summary>
        protected string MaakTypeCode(string type)
        {
            if (type.Length > 1 && "NFS".IndexOf(type[0]) >= 0)
                return type.Substring(1).Trim();
            return type.Trim();
        }

        #endregion //Protected Methods

        #region Private Methods

        /// <summary>
        /// :86: omschrijving. The lines become the description. A structured text also gives the
        /// contra account (IBAN or CNTP), its name (NAME or CNTP) and the remittance text (REMI),
        /// which then is the description.
        /// </summary>
        private void Process86(List<string> lines, BankMutatie bm)
        {
            bm.Description = string.Join("\r\n", lines.ToArray()).Trim();
            string text = string.Join("", lines.ToArray()).Trim();
            if (!text.StartsWith("/", StringComparison.Ordinal))
                return;
            string cntp = Sub86(text, "CNTP");
            string[] cntpParts = cntp != null ? cntp.Split('/') : new string[0];
            string tgr = Sub86(text, "IBAN") ?? (cntpParts.Length > 0 ? cntpParts[0] : null);
            string naam = Sub86(text, "NAME") ?? (cntpParts.Length > 2 ? cntpParts[2] : null);
            string remi = Sub86(text, "REMI");
            if (!string.IsNullOrEmpty(tgr))
                bm.Tgr = tgr.Trim();
            if (!string.IsNullOrEmpty(naam))
                bm.TgrNaam = naam.Trim();
            if (remi != null)
            {
                if (remi.StartsWith("USTD//", StringComparison.Ordinal))
                    remi = remi.Substring(6);
                bm.Description = remi.TrimEnd('/').Trim();
            }
        }

        /// <summary>
        /// The value of /code/ in a structured :86: text, up to the next known code; null when the
        /// code is absent.
        /// </summary>
        private static string Sub86(string text, string code)
        {
            int start = text.IndexOf("/" + code + "/", StringComparison.Ordinal);
            if (start < 0)
                return null;
            start += code.Length + 2;
            int end = text.Length;
            foreach (string c in Codes86)
            {
                int p = text.IndexOf("/" + c + "/", start, StringComparison.Ordinal);
                if (p >= 0 && p < end)
                    end = p;
            }
            return text.Substring(start, end - start);
        }

        #endregion //Private Methods
    }
}
