/*
 * Base for the factuurregel table on an Administratie database. Beyond the standard abstract
 * selects, write values and truncation, subclasses must provide rank updates, a delete tied to a
 * factuur id, and a regel cleanup. None of those three is called in this class. The concrete
 * members build single-id lookups on the id-list select, convert DataRows into new FactuurRegel
 * entities, and route inserts to _Insert under factuurregel and updates to _Update.
 */
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;
using MelriNor.Data;
using CommonTypes.Entities;
using CommonTypes.Data;
using CommonTypes.Clauses;
using System.Collections.Generic;

namespace Renterel.DataLayer.Tables
{
    public abstract class FactuurRegelTableBase 
        : AdministratieTable
    {
        #region Abstract-Extra
        /// <summary>
        /// These three members are left entirely to subclasses. Their SQL and the meaning of rank
        /// are defined there.
        /// </summary>
        public abstract void UpdateRank(int id, int rank);
        public abstract void DeleteLinkAndItem(int factuurId);
        public abstract void CleanupRegels();
        #endregion

        #region Construction
        protected FactuurRegelTableBase(Administratie database)
            : base(database)
        {
        }
        #endregion

        #region Abstract
        public abstract RawTable SelectAllRaw();
        public abstract HierarchicalBaseEntityCollection SelectID(Query q, int count);
        public abstract FactuurRegelCollection Select(Query q, int count);
        public abstract FactuurRegelCollection Select(IntCollection ids, bool deleted);
        protected abstract System.Collections.Generic.Dictionary<string, string> InsertUpdateValues(FactuurRegel actualItem, bool insert, bool keepCM);
        public abstract void TruncateTable();
        #endregion

        #region Select
        /// <summary>
        /// Forwards to the counted overload with a count of 0, and the implementing class decides
        /// how that value is treated.
        /// </summary>
        public virtual FactuurRegelCollection Select(Query q)
        {
            return Select(q, 0);
        }

        /// <summary>
        /// Looks up one id through the id-list select and returns the first element. For example,
        /// an id with no row gives null.
        /// </summary>
        public virtual FactuurRegel Select(int id, bool deleted)
        {
            FactuurRegelCollection items = Select(new IntCollection(id), deleted);
            if (items.Count > 0)
            {
                return items[0];
            }
            return null;
        }
        #endregion

        #region Conversion
        /// <summary>
        /// One new FactuurRegel per row, in DataTable row order. Zero rows gives an empty
        /// collection.
        /// </summary>
        internal FactuurRegelCollection DataTableToCollection(System.Data.DataTable dt)
        {
            FactuurRegelCollection result = new FactuurRegelCollection();
            foreach (DataRow dr in dt.Rows)
            {
                result.Add(GetEntity(dr, new FactuurRegel()));
            }
            return result;
        }

        /// <summary>
        /// The two-argument call's result is not used, so it must populate the instance passed to
        /// it.
        /// </summary>
        internal FactuurRegel GetEntity(System.Data.DataRow dr)
        {
            FactuurRegel result = new FactuurRegel();
            GetEntity(dr, result);
            return result;
        }
        #endregion

        #region Insert
        /// <summary>
        /// Insert overloads name the table factuurregel, and updates rely on _Update alone.
        /// </summary>
        public TransactionResult Insert(FactuurRegel item, bool keepCM)
        {
            return _Insert(item, "factuurregel", keepCM);
        }

        public virtual TransactionResult Insert(FactuurRegelCollection items, bool keepCM)
        {
            return _Insert(items, "factuurregel", keepCM);
        }
        #endregion

        #region Update
        public TransactionResult Update(FactuurRegel item, bool keepCM)
        {
            return _Update(item, keepCM);
        }
        public virtual TransactionResult Update(FactuurRegelCollection items, bool keepCM)
        {
            return _Update(items, keepCM);
        }
        #endregion
    }
}
