/*
 * Base for the administratieinfo table on a Master database. Subclasses supply the raw dump, ID
 * query, filtered and id-based selects, column values for writes, and truncation. This class
 * builds single-item lookups and row-to-entity conversion on top of those members. Inserts go to
 * the inherited _Insert with the fixed table name administratieinfo, while updates go to _Update
 * without a table name.
 */
using CommonTypes.Clauses;
using CommonTypes.Data;
using CommonTypes.Entities;
using MelriNor.Data;
using System.Collections.Generic;
using System.Data;
using System.Collections.Generic;

namespace Renterel.DataLayer.Tables
{
    public abstract class AdministratieInfoTableBase 
        : MasterTable
    {
        #region Construction
        protected AdministratieInfoTableBase(Master database)
            : base(database)
        {
        }
        #endregion

        #region Abstract
        public abstract RawTable SelectAllRaw();
        public abstract HierarchicalBaseEntityCollection SelectID(Query q, int count);
        public abstract AdministratieInfoCollection Select(Query q, int count);
        public abstract AdministratieInfoCollection Select(IntCollection ids, bool deleted);
        protected abstract System.Collections.Generic.Dictionary<string, string> InsertUpdateValues(AdministratieInfo actualItem, bool insert, bool keepCM);
        public abstract void TruncateTable();
        #endregion

        #region Select
        /// <summary>
        /// Passes a count of 0 to the abstract overload, and the overriding class decides what 0
        /// means.
        /// </summary>
        public virtual AdministratieInfoCollection Select(Query q)
        {
            return Select(q, 0);
        }

        /// <summary>
        /// Wraps the id in a one-element IntCollection and returns the first match. When nothing
        /// comes back, for example id 42 with no row, the result is null rather than an exception.
        /// </summary>
        public virtual AdministratieInfo Select(int id, bool deleted)
        {
            AdministratieInfoCollection items = Select(new IntCollection(id), deleted);
            if (items.Count > 0)
            {
                return items[0];
            }
            return null;
        }
        #endregion

        #region Conversion
        /// <summary>
        /// Creates a new entity for each row, so no two entries share an instance. An empty
        /// DataTable gives an empty collection.
        /// </summary>
        internal AdministratieInfoCollection DataTableToCollection(System.Data.DataTable dt)
        {
            AdministratieInfoCollection result = new AdministratieInfoCollection();
            foreach (DataRow dr in dt.Rows)
            {
                result.Add(GetEntity(dr, new AdministratieInfo()));
            }
            return result;
        }

        /// <summary>
        /// The two-argument GetEntity's return value is discarded here, so this method depends on
        /// that overload filling the passed instance in place.
        /// </summary>
        internal AdministratieInfo GetEntity(System.Data.DataRow dr)
        {
            AdministratieInfo result = new AdministratieInfo();
            GetEntity(dr, result);
            return result;
        }
        #endregion

        #region Insert
        /// <summary>
        /// The table name is given literally here, while the Update methods below pass none.
        /// </summary>
        public TransactionResult Insert(AdministratieInfo item, bool keepCM)
        {
            return _Insert(item, "administratieinfo", keepCM);
        }

        public virtual TransactionResult Insert(AdministratieInfoCollection items, bool keepCM)
        {
            return _Insert(items, "administratieinfo", keepCM);
        }
        #endregion

        #region Update
        public TransactionResult Update(AdministratieInfo item, bool keepCM)
        {
            return _Update(item, keepCM);
        }
        public virtual TransactionResult Update(AdministratieInfoCollection items, bool keepCM)
        {
            return _Update(items, keepCM);
        }
        #endregion
    }
}
