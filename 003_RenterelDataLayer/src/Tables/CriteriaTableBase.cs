/*
 * Typed base for the Criteria table: it declares the queries a subclass must supply, such as
 * MaxRank and the collection selects, and wraps the generic AdministratieTable insert and update
 * routines for Criteria items. Single-id lookups and row mapping are built on those abstract
 * members, so the subclass supplies the SQL-level parts.
 */
using System.Collections.Generic;
using System.Data;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor;
using MelriNor.Data;
using CommonTypes.Data;
using Renterel.DataLayer;
using Renterel.DataLayer.Tables;

namespace Renterel.DataLayer.Tables
{
    public abstract class CriteriaTableBase : AdministratieTable
    {
        public abstract int MaxRank();

        public abstract RawTable SelectAllRaw();

        public abstract HierarchicalBaseEntityCollection SelectID(Query q, int count);

        protected CriteriaTableBase(Administratie database) : base(database) { }

        public virtual CriteriaCollection Select(Query q)
        {
            return Select(q, 0);
        }

        public abstract CriteriaCollection Select(Query q, int count);

        public virtual Criteria Select(int id, bool deleted)
        {
            // Wraps the id in a one-element collection and returns the first match, or null.
            CriteriaCollection col = Select(new IntCollection(id), deleted);
            if (col.Count > 0)
                return col[0];
            else
                return null;
        }

        public abstract CriteriaCollection Select(IntCollection ids, bool deleted);

        protected abstract Dictionary<string, string> InsertUpdateValues(Criteria actualItem, bool insert, bool keepCM);

        /// <summary>
        /// One new Criteria per row of an already loaded table, filled by the inherited
        /// two-argument GetEntity.
        /// </summary>
        internal CriteriaCollection DataTableToCollection(DataTable dt)
        {
            CriteriaCollection ret = new CriteriaCollection();

            foreach (DataRow dr in dt.Rows)
            {
                ret.Add(GetEntity(dr, new Criteria()));
            }

            return ret;
        }

        internal Criteria GetEntity(DataRow dr)
        {
            Criteria ret = new Criteria();

            GetEntity(dr, ret);

            return ret;
        }

        public TransactionResult Insert(Criteria item, bool keepCM)
        {
            // Inserts pass the table name Criteria, spelled with a capital C unlike the other
            // tables here.
            return this._Insert(item, "Criteria", keepCM);
        }

        public virtual TransactionResult Insert(CriteriaCollection items, bool keepCM)
        {
            return this._Insert(items, "Criteria", keepCM);
        }

        public TransactionResult Update(Criteria item, bool keepCM)
        {
            return this._Update(item, keepCM);
        }

        public virtual TransactionResult Update(CriteriaCollection items, bool keepCM)
        {
            return this._Update(items, keepCM);
        }

        public abstract void TruncateTable();
    }
}
