/*
 * Holds the Master root passed at construction, for derived business-layer classes to use.
 */
namespace Renterel.BusinessLayer
{
    public abstract class MasterBase : BLBase
    {
        #region Members
        protected RenterelObjects.Master Master;
        #endregion

        protected MasterBase(RenterelObjects.Master blRoot)
        {
            Master = blRoot;
        }
    }
}
