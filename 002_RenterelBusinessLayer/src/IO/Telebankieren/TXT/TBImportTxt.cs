namespace Renterel.BusinessLayer.IO.Telebankieren.TXT
{
    using CommonTypes.Entities;
    using Renterel.BusinessLayer.RenterelObjects;
    using Microsoft.VisualBasic.FileIO;

    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: tekst met kommagescheiden velden; each bank format maps the fields of a line in
    /// MaakBankMutatie.
    /// </summary>
    public abstract class TBImportTxt : TBImport
    {
        protected TBImportTxt(Administratie blRoot)
            : base(blRoot)
        {
        }

        protected abstract BankMutatie MaakBankMutatie(string[] data);

        /// <summary>
        /// OK for an existing file whose first line reads as more than one comma-separated field,
        /// Error otherwise. The fixed-width formats test their own record layout.
        /// </summary>
        protected virtual FileTestResult TestFile(string fileName)
        {
            if (!System.IO.File.Exists(fileName))
                return FileTestResult.Error;
            using (TextFieldParser reader = new TextFieldParser(fileName))
            {
                reader.SetDelimiters(",");
                reader.HasFieldsEnclosedInQuotes = true;
                try
                {
                    string[] fields = reader.ReadFields();
                    return fields != null && fields.Length > 1 ? FileTestResult.OK : FileTestResult.Error;
                }
                catch (MalformedLineException)
                {
                    return FileTestResult.Error;
                }
            }
        }

        /// <summary>
        /// The lines of a fixed-width file in file order, each record cut into the given widths;
        /// blank lines are passed over. A file TestFile refuses gives an empty FileError collection.
        /// </summary>
        protected BankMutatieCollection ReadFixedRecords(string fileName, params int[] widths)
        {
            BankMutatieCollection bms = new BankMutatieCollection();
            if (this.TestFile(fileName) == FileTestResult.Error)
            {
                bms.Status = BankMutatie.BankMutatiesStatus.FileError;
                return bms;
            }
            foreach (string line in System.IO.File.ReadAllLines(fileName))
            {
                if (line.Trim().Length > 0)
                    bms.Add(this.MaakBankMutatie(SplitRecord(line, widths)));
            }
            return bms;
        }

        /// <summary>
        /// Cuts a fixed-width record into trimmed fields of the given widths; the fields past the
        /// end of a short record are empty.
        /// </summary>
        protected static string[] SplitRecord(string line, params int[] widths)
        {
            string[] fields = new string[widths.Length];
            int pos = 0;
            for (int i = 0; i < widths.Length; i++)
            {
                fields[i] = pos < line.Length ? line.Substring(pos, System.Math.Min(widths[i], line.Length - pos)).Trim() : "";
                pos += widths[i];
            }
            return fields;
        }
    }
}
