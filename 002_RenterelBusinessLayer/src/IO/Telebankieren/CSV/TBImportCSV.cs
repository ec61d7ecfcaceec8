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

        #endregion //Protected Methods
    }
}
