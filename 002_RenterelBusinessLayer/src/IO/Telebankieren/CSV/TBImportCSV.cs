using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Entities;
using Microsoft.VisualBasic.FileIO;

namespace Renterel.BusinessLayer.IO.Telebankieren.CSV
{
    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: kommagescheiden; each bank format maps the fields of a line in MaakBankMutatie.
    /// </summary>
    public abstract class TBImportCSV : TBImport
    {
        #region Constructor

        protected TBImportCSV(Administratie blRoot) : base(blRoot)
        {
        }

        #endregion //Constructor

        #region Protected Methods

        /// <summary>
        /// Maak de Banktransactie uit de String[]
        /// </summary>
        protected abstract BankMutatie MaakBankMutatie(string[] data);

        /// <summary>
        /// Accepts an existing file whose first line reads as more than one field separated by the
        /// delimiter, a comma unless given.
        /// </summary>
        protected bool TestFile(string fileName, string delimiter = ",")
        {
            if (!System.IO.File.Exists(fileName))
                return false;
            using (TextFieldParser parser = new TextFieldParser(fileName))
            {
                parser.SetDelimiters(new string[] { delimiter });
                parser.HasFieldsEnclosedInQuotes = true;
                try
                {
                    string[] fields = parser.ReadFields();
                    return fields != null && fields.Length > 1;
                }
                catch (MalformedLineException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Reads the lines of a file that passes TestFile into mutations, skipping the first
        /// headerLines lines. With newestFirst each row is inserted at the front, so the oldest
        /// line comes first; otherwise the collection keeps the file order. An empty collection
        /// is returned when the file does not pass TestFile.
        /// </summary>
        protected BankMutatieCollection ReadBankMutaties(string fileName, string delimiter, int headerLines, bool newestFirst, bool trimWhiteSpace = true)
        {
            BankMutatieCollection bms = new BankMutatieCollection();

            if (!TestFile(fileName, delimiter)) return bms;

            using (TextFieldParser parser = new TextFieldParser(fileName))
            {
                parser.SetDelimiters(new string[] { delimiter });
                parser.HasFieldsEnclosedInQuotes = true;
                parser.TrimWhiteSpace = trimWhiteSpace;

                int line = 0;
                while (parser.PeekChars(1) != null)
                {
                    string[] fields = parser.ReadFields();
                    if (line++ < headerLines) continue;
                    if (newestFirst)
                        bms.Insert(0, MaakBankMutatie(fields));
                    else
                        bms.Add(MaakBankMutatie(fields));
                }
            }
            return bms;
        }

        #endregion //Protected Methods
    }
}
