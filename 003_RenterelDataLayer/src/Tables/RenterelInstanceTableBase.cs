/*
 * Base for the RenterelInstance table on an Administratie database. Subclasses provide the raw
 * dump, ID query, query and id-list selects, per-item write values and truncation. This class
 * builds a query-only select, a single-id lookup that returns null on no match, and
 * DataRow-to-entity conversion on top of them. Inserts pass the table name to _Insert, and updates
 * go through _Update without one.
 */
using System.Collections.Generic;
using System.Data;
using MelriNor.Data;
using CommonTypes.Entities;
using CommonTypes.Data;
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables
{
    public abstract class RenterelInstanceTableBase
        : AdministratieTable
    {
        #region Construction
        protected RenterelInstanceTableBase(Administratie database)
            : base(database)
        {
        }
        #endregion

        #region Abstract
        public abstract RawTable SelectAllRaw();
        public abstract HierarchicalBaseEntityCollection SelectID(Query q, int count);
        public abstract RenterelInstanceCollection Select(Query q, int count);
        public abstract RenterelInstanceCollection Select(IntCollection ids, bool deleted);
        protected abstract System.Collections.Generic.Dictionary<string, string> InsertUpdateValues(RenterelInstance actualItem, bool insert, bool keepCM);
        public abstract void TruncateTable();
        #endregion

        #region Select
        /// <summary>
        /// Calls the counted overload with 0, and the subclass determines what a count of 0 means.
        /// </summary>
        public virtual RenterelInstanceCollection Select(Query q)
        {
            return Select(q, 0);
        }

        /// <summary>
        /// Wraps the id in a one-element IntCollection and returns the first element. An unknown
        /// id, for example 7 with no row, gives null.
        /// </summary>
        public virtual RenterelInstance Select(int id, bool deleted)
        {
            RenterelInstanceCollection items = Select(new IntCollection(id), deleted);
            if (items.Count > 0)
            {
                return items[0];
            }
            return null;
        }
        #endregion

        #region Conversion
        /// <summary>
        /// Creates a separate RenterelInstance for each row in order, and an empty DataTable gives
        /// an empty collection.
        /// </summary>
        internal RenterelInstanceCollection DataTableToCollection(System.Data.DataTable dt)
        {
            RenterelInstanceCollection result = new RenterelInstanceCollection();
            foreach (DataRow dr in dt.Rows)
            {
                result.Add(GetEntity(dr, new RenterelInstance()));
            }
            return result;
        }

        /// <summary>
        /// The two-argument GetEntity's result is ignored, so this depends on it filling the
        /// supplied instance.
        /// </summary>
        internal RenterelInstance GetEntity(System.Data.DataRow dr)
        {
            RenterelInstance result = new RenterelInstance();
            GetEntity(dr, result);
            return result;
        }
        #endregion

        #region Insert
        public TransactionResult Insert(RenterelInstance item, bool keepCM)
        {
            // The table name "RenterelInstance" is mixed case here, while the other tables use
            // lower case.
            return _Insert(item, "RenterelInstance", keepCM);
        }

        public virtual TransactionResult Insert(RenterelInstanceCollection items, bool keepCM)
        {
            return _Insert(items, "RenterelInstance", keepCM);
        }
        #endregion

        #region Update
        public TransactionResult Update(RenterelInstance item, bool keepCM)
        {
            return _Update(item, keepCM);
        }
        /// <summary>
        /// Batch update forwards the whole collection to the inherited _Update together with
        /// keepCM.
        /// </summary>
        public virtual TransactionResult Update(RenterelInstanceCollection items, bool keepCM)
        {
            return _Update(items, keepCM);
        }
        #endregion
    }
}
