using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Entities;
using System.Globalization;
using MelriNor;
using Microsoft.VisualBasic.FileIO;

namespace Renterel.BusinessLayer.IO.Telebankieren.CSV
{
    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: ING
    /// </summary>
    public class TBImportCSVING3 : TBImportCSVING2
    {
        #region Constructor

        public TBImportCSVING3(Administratie blRoot) : base(blRoot)
        {
        }

        #endregion //Constructor

        #region Public Methods

        #endregion //Public Methods

        #region Protected Methods

        /// <summary>
        /// Maak de Banktransacties.
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        protected override BankMutatieCollection MaakBankMutaties(CommonTypes.Entities.BankSettings settings)
        {
            // Unlike the base class no header line is skipped; every line becomes a mutation. Rows
            // are inserted at the front, reversing the file order.
            return ReadBankMutaties(settings.FileName, ",", 0, true);
        }

        /// <summary>
        /// Omzetten datum.
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        protected override Date ToDate(string date)
        {
            // Reads day at 0, month at 4 and year at 7, so the separators between the parts are
            // two characters wide after the day and one after the month; a shorter string throws.
            string day = date.Substring(0, 2);
            string month = date.Substring(4, 2);
            string year = date.Substring(7, 4);

            // The parts are joined as ddmmyyyy; if conversion fails the base class gets the
            // original string.
            System.DateTime? dt = Conversions.StringToDate(day + month + year);
            if (dt.HasValue)
                return new Date(dt.Value);

            return base.ToDate(date);
        }

        /// <summary>
        /// Af of Bij.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected override string ToDC(string data)
        {
            switch (data.ToUpper(CultureInfo.InvariantCulture))
            {
                case "AF":
                    return "af";

                case "BIJ":
                    return "bij";
            }
            // Any value other than AF or BIJ gives an empty string.
            return "";
        }

        #endregion //Protected Methods
    }
}
