/*
 * Base for administration-specific business classes: it keeps the administration passed to its
 * constructor and offers import and system-records-only flags. Both flags return false unless a
 * derived class overrides them.
 */
namespace Renterel.BusinessLayer
{
    public abstract class AdministratieBase : BLBase
    {
        #region Members
        protected bool BulkInsert;
        protected RenterelObjects.Administratie Administratie;
        #endregion

        public virtual bool CanImport()
        {
            return false;
        }

        public virtual bool SystemRecordsOnly()
        {
            return false;
        }

        protected AdministratieBase(RenterelObjects.Administratie admin)
        {
            Administratie = admin;
        }
    }
}
