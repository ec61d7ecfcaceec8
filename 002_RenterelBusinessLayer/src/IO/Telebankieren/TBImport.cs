using System.Globalization;
using Renterel.BusinessLayer.RenterelObjects;
using Renterel.BusinessLayer.IO.Telebankieren.CAMT;
using Renterel.BusinessLayer.IO.Telebankieren.CSV;
using Renterel.BusinessLayer.IO.Telebankieren.MT940;
using Renterel.BusinessLayer.IO.Telebankieren.TXT;
using CommonTypes.Entities;
using MelriNor;

namespace Renterel.BusinessLayer.IO.Telebankieren
{
    /// <summary>
    /// Importeren van Bankmutaties.
    /// The instance held by Telebankieren picks the importer for the file type of the bank
    /// settings; the importers derive from this class and override its hooks.
    /// </summary>
    public class TBImport : AdministratieBase
    {
        public enum FileTestResult
        {
            OK,
            Error
        }

        #region Constructor

        public TBImport(Administratie blRoot) : base(blRoot)
        {
        }

        #endregion //Constructor

        #region Public Methods

        public virtual void Init()
        {
        }

        /// <summary>
        /// Reads the file of the settings with the importer for settings.FileType and numbers the
        /// lines from 1. An unknown file type or a missing file gives an empty collection with
        /// status FileError; otherwise the status tells whether any line was read.
        /// </summary>
        public BankMutatieCollection ImportBankMutaties(CommonTypes.Entities.BankSettings settings)
        {
            TBImport importer = GetImporter(settings.FileType);
            if (importer == null || !System.IO.File.Exists(settings.FileName))
            {
                BankMutatieCollection empty = new BankMutatieCollection();
                empty.Status = BankMutatie.BankMutatiesStatus.FileError;
                return empty;
            }
            BankMutatieCollection bms = importer.MaakBankMutaties(settings);
            if (bms.Status == BankMutatie.BankMutatiesStatus.Empty)
            {
                bms.Status = bms.Count > 0 ? BankMutatie.BankMutatiesStatus.FileRead : BankMutatie.BankMutatiesStatus.FileEmpty;
            }
            bms.SetLineNumbers();
            return bms;
        }

        #endregion //Public Methods

        #region Protected Methods

        /// <summary>
        /// The importer for a file type code of the import screen; null for a code without one.
        /// </summary>
        protected TBImport GetImporter(string fileType)
        {
            switch (fileType)
            {
                case "MT940ABN": return new TBImportMT940ABN(Administratie);
                case "MT940ING": return new TBImportMT940ING(Administratie);
                case "MT940RABO": return new TBImportMT940Rabo(Administratie);
                case "TXTING": return new TBImportTxtING(Administratie);
                case "CSVING1": return new TBImportCSVING(Administratie);
                case "CSVING2": return new TBImportCSVING2(Administratie);
                case "CSVING3": return new TBImportCSVING3(Administratie);
                case "CSVRABO": return new TBImportCSVRabo(Administratie);
                case "CSVABN": return new TBImportCSVABN(Administratie);
                case "CAMT053": return new TBImportCAMT053(Administratie);
                case "ASCING": return new TBImportAscING(Administratie);
                case "CSVING4": return new TBImportCSVING4(Administratie);
                case "ASCRABO": return new TBImportAscRabo(Administratie);
                case "CSVRABO2": return new TBImportCSVRabo2(Administratie);
                case "CSVSNS": return new TBImportCSVSNS(Administratie);
                case "CSVSNS2004": return new TBImportCSVSNS2004(Administratie);
                case "CSVTRIODOS": return new TBImportCSVTriodos(Administratie);
                case "CSVKNAB": return new TBImportCSVKNAB(Administratie);
            }
            return null;
        }

        /// <summary>
        /// Maak de Banktransacties. The dispatcher itself reads nothing.
        /// </summary>
        protected virtual BankMutatieCollection MaakBankMutaties(CommonTypes.Entities.BankSettings settings)
        {
            return new BankMutatieCollection();
        }

        /// <summary>
        /// Omzetten datum in any form Conversions.StringToDate reads (day first); null when the
        /// text is no date.
        /// </summary>
        protected virtual Date ToDate(string date)
        {
            System.DateTime? dt = Conversions.StringToDate(date);
            if (dt.HasValue)
                return new Date(dt.Value);
            return null;
        }

        /// <summary>
        /// Omzetten datum. Formaat: yyyymmdd, e.g. "20131231"; null when the reordered text is no
        /// date. A shorter text throws.
        /// </summary>
        protected static Date YearFirstToDate(string date)
        {
            System.DateTime? dt = Conversions.StringToDate(date.Substring(6, 2) + date.Substring(4, 2) + date.Substring(0, 4));
            return dt.HasValue ? new Date(dt.Value) : null;
        }

        /// <summary>
        /// Af of Bij. D (debit), RC (reversed credit) and AF give "af"; C, RD and BIJ give "bij";
        /// anything else gives an empty string.
        /// </summary>
        protected virtual string ToDC(string data)
        {
            switch (data.Trim().ToUpper(CultureInfo.InvariantCulture))
            {
                case "D":
                case "RC":
                case "AF":
                    return "af";

                case "C":
                case "RD":
                case "BIJ":
                    return "bij";
            }
            return "";
        }

        #endregion //Protected Methods
    }
}
