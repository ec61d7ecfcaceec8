/*
 * Common base for business-layer classes. It provides a hook that derived classes override for
 * their own filter handling, a helper that names the calling method, and a two-way mapping between
 * data actions and three-letter codes. The two TranslateAction overloads are inverses for the four
 * named actions. Any other value maps to the fallback on each side.
 */
using System;

using Renterel.BusinessLayer.RenterelObjects;

using Renterel.DataLayer;

using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Exceptions;

using MelriNor.Xml;



namespace Renterel.BusinessLayer
{
    public abstract class BLBase
    {
        #region Members

        protected bool UseCache;

        #endregion
 
        #region Constructors

        protected BLBase()
        {
        }

        #endregion

      
        #region Introduced Private/Internal Methods
        protected bool _GetAccess(string module, string item, bool Owned, string requiredAccess)
        {
            return true;
        }

        internal string GetCurrentFunction()
        {
            // Frame 1 skips this method's own frame, so the result names the caller: a call from
            // Foo.Save yields "Foo.Save". ReflectedType gives the class the method was obtained
            // through.
            System.Diagnostics.StackFrame theCurFrame = new System.Diagnostics.StackFrame(1, true);
            return theCurFrame.GetMethod().ReflectedType.Name + "." + theCurFrame.GetMethod().Name;
        }
        
        /// <summary>
        /// Derived classes can override this method to perform custom filter processing
        /// </summary>
        /// <param name="name">filter elements name</param>
        /// <param name="value">filter elements value</param>
        /// <param name="cmt">clauses match type</param>
        /// <param name="filterNode">node from filter</param>
        /// <returns>null or a populated ClauseCollection</returns>
        protected virtual ClauseCollection ProcessFilterValue(string name, string value, ClauseMatchType cmt, Node filterNode)
        {
            return null; // Process property in the default manner
        }
        #endregion

        #region Introduced Protected Methods


        protected string TranslateAction(CommonTypes.Data.Action a)
        {
            // Any action without its own case, including none, becomes "NON".
            switch (a)
            {
                case CommonTypes.Data.Action.Delete: return "DEL";
                case CommonTypes.Data.Action.Insert: return "INS";
                case CommonTypes.Data.Action.Update: return "UPD";
                case CommonTypes.Data.Action.Undelete: return "UND";
                default:         return "NON";
            }
        }
        
        protected CommonTypes.Data.Action TranslateAction(string action)
        {
            // Matching is exact and case-sensitive, so "del" or "NON" fall to the default and
            // yield none. "UPD" gives Update, which the overload above maps back to "UPD".
            switch (action)
            {
                case "DEL": return CommonTypes.Data.Action.Delete;
                case "INS": return CommonTypes.Data.Action.Insert;
                case "UPD": return CommonTypes.Data.Action.Update;
                case "UND": return CommonTypes.Data.Action.Undelete;
                default: return CommonTypes.Data.Action.none;
            }
        }
        #endregion
    }
}
