/*
 * Declares an empty class with only a parameterless constructor and no state.
 */
using Renterel.BusinessLayer.RenterelObjects;
using MelriNor;

namespace Renterel.BusinessLayer.Report
{
    public class ConditionParser
    {
        #region Constructors

        public ConditionParser()
        {
        }

        #endregion
    }
}
