/*
 * Base for a printer table on a Master database rather than an Administratie one. Subclasses
 * implement the raw dump, ID query, query and id-list selects, write values and truncation. This
 * class layers a query-only select, a null-on-miss single-id lookup and DataRow conversion on top
 * of those. Inserts call _Insert with the table name arproprinter, and updates call _Update.
 */
using System.Collections.Generic;
using System.Data;
using MelriNor.Data;
using CommonTypes.Entities;
using CommonTypes.Data;
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables
{
    public abstract class RenterelPrinterTableBase
        : MasterTable
    {
        #region Construction
        protected RenterelPrinterTableBase(Master database)
            : base(database)
        {
        }
        #endregion

        #region Abstract
        public abstract RawTable SelectAllRaw();
        public abstract HierarchicalBaseEntityCollection SelectID(Query q, int count);
        public abstract RenterelPrinterCollection Select(Query q, int count);
        public abstract RenterelPrinterCollection Select(IntCollection ids, bool deleted);
        protected abstract System.Collections.Generic.Dictionary<string, string> InsertUpdateValues(RenterelPrinter actualItem, bool insert, bool keepCM);
        public abstract void TruncateTable();
        #endregion

        #region Select
        /// <summary>
        /// Passes 0 as the count to the abstract overload, and the implementing class decides how 0
        /// is handled.
        /// </summary>
        public virtual RenterelPrinterCollection Select(Query q)
        {
            return Select(q, 0);
        }

        /// <summary>
        /// Looks up a single id through the id-list select and returns the first printer. An empty
        /// result gives null.
        /// </summary>
        public virtual RenterelPrinter Select(int id, bool deleted)
        {
            RenterelPrinterCollection items = Select(new IntCollection(id), deleted);
            if (items.Count > 0)
            {
                return items[0];
            }
            return null;
        }
        #endregion

        #region Conversion
        /// <summary>
        /// One new RenterelPrinter per DataRow, so zero rows gives an empty collection.
        /// </summary>
        internal RenterelPrinterCollection DataTableToCollection(System.Data.DataTable dt)
        {
            RenterelPrinterCollection result = new RenterelPrinterCollection();
            foreach (DataRow dr in dt.Rows)
            {
                result.Add(GetEntity(dr, new RenterelPrinter()));
            }
            return result;
        }

        /// <summary>
        /// Returns its own instance and ignores the two-argument call's return value, so that call
        /// must fill the object in place.
        /// </summary>
        internal RenterelPrinter GetEntity(System.Data.DataRow dr)
        {
            RenterelPrinter result = new RenterelPrinter();
            GetEntity(dr, result);
            return result;
        }
        #endregion

        #region Insert
        /// <summary>
        /// The table name arproprinter does not follow the class name, so searching for a
        /// renterelprinter table will not find these rows.
        /// </summary>
        public TransactionResult Insert(RenterelPrinter item, bool keepCM)
        {
            return _Insert(item, "arproprinter", keepCM);
        }

        public virtual TransactionResult Insert(RenterelPrinterCollection items, bool keepCM)
        {
            return _Insert(items, "arproprinter", keepCM);
        }
        #endregion

        #region Update
        public TransactionResult Update(RenterelPrinter item, bool keepCM)
        {
            return _Update(item, keepCM);
        }
        public virtual TransactionResult Update(RenterelPrinterCollection items, bool keepCM)
        {
            return _Update(items, keepCM);
        }
        #endregion
    }
}
