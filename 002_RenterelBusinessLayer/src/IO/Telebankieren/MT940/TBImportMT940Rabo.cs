/*
 * Adapts the shared MT940 importer to the Rabo layout; only the :25: account line is read
 * differently.
 */
using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Entities;

namespace Renterel.BusinessLayer.IO.Telebankieren.MT940
{
    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: Rabo
    /// </summary>
    public class TBImportMT940Rabo : TBImportMT940
    {
        #region Constructor

        public TBImportMT940Rabo(Administratie blRoot) : base(blRoot)
        {
        }

        #endregion //Constructor

        #region Protected Methods

        protected override void Process25(string line, BankMutatie bm)
        {
            // Drops the four-character tag and strips leading zeros; a null bm leaves nothing
            // stored.
            string rek = line.Substring(4, line.Length - 4);
            if (bm != null)
                bm.Rek = rek.TrimStart("0".ToCharArray());
        }

        #endregion //Protected Methods
    }
}
