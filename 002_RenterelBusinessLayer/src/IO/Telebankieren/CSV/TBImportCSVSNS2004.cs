using Renterel.BusinessLayer.RenterelObjects;

namespace Renterel.BusinessLayer.IO.Telebankieren.CSV
{
    /// <summary>
    /// Importeren van Bankmutaties.
    /// Formaat: SNS en ASN CSV 2004: the fields of the kommagescheiden layout, separated by
    /// semicolons.
    /// </summary>
    public class TBImportCSVSNS2004 : TBImportCSVSNS
    {
        #region Constructor

        public TBImportCSVSNS2004(Administratie blRoot) : base(blRoot)
        {
        }

        #endregion //Constructor

        #region Protected Methods

        protected override string Delimiter
        {
            get { return ";"; }
        }

        #endregion //Protected Methods
    }
}
