/*
 * Base for the banksettings table on an Administratie database. Subclasses implement the raw dump,
 * ID query, query and id-list selects, write values and truncation. This class adds a query-only
 * select, a single-id lookup that returns null on no match, and DataRow-to-entity conversion.
 * Single and batch inserts call _Insert with the table name banksettings, and updates call
 * _Update.
 */
using System.Collections.Generic;
using System.Data;
using MelriNor.Data;
using CommonTypes.Entities;
using CommonTypes.Data;
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables
{
    public abstract class BankSettingsTableBase
        : AdministratieTable
    {
        #region Construction
        protected BankSettingsTableBase(Administratie database)
            : base(database)
        {
        }
        #endregion

        #region Abstract
        public abstract RawTable SelectAllRaw();
        public abstract HierarchicalBaseEntityCollection SelectID(Query q, int count);
        public abstract BankSettingsCollection Select(Query q, int count);
        public abstract BankSettingsCollection Select(IntCollection ids, bool deleted);
        protected abstract System.Collections.Generic.Dictionary<string, string> InsertUpdateValues(BankSettings actualItem, bool insert, bool keepCM);
        public abstract void TruncateTable();
        #endregion

        #region Select
        public virtual BankSettingsCollection Select(Query q)
        {
            return Select(q, 0);
        }

        /// <summary>
        /// Uses the id-list overload with one id and takes element 0. If the collection is empty,
        /// for example because the id is unknown, the method returns null.
        /// </summary>
        public virtual BankSettings Select(int id, bool deleted)
        {
            BankSettingsCollection items = Select(new IntCollection(id), deleted);
            if (items.Count > 0)
            {
                return items[0];
            }
            return null;
        }
        #endregion

        #region Conversion
        /// <summary>
        /// Each row gets its own new BankSettings instance, in row order. No rows means an empty
        /// collection.
        /// </summary>
        internal BankSettingsCollection DataTableToCollection(System.Data.DataTable dt)
        {
            BankSettingsCollection result = new BankSettingsCollection();
            foreach (DataRow dr in dt.Rows)
            {
                result.Add(GetEntity(dr, new BankSettings()));
            }
            return result;
        }

        /// <summary>
        /// Ignores what the two-argument GetEntity returns and hands back its own instance, so that
        /// overload must populate the object it is given.
        /// </summary>
        internal BankSettings GetEntity(System.Data.DataRow dr)
        {
            BankSettings result = new BankSettings();
            GetEntity(dr, result);
            return result;
        }
        #endregion

        #region Insert
        /// <summary>
        /// Both insert overloads use the same lower-case table name, banksettings.
        /// </summary>
        public TransactionResult Insert(BankSettings item, bool keepCM)
        {
            return _Insert(item, "banksettings", keepCM);
        }

        public virtual TransactionResult Insert(BankSettingsCollection items, bool keepCM)
        {
            return _Insert(items, "banksettings", keepCM);
        }
        #endregion

        #region Update
        public TransactionResult Update(BankSettings item, bool keepCM)
        {
            return _Update(item, keepCM);
        }
        public virtual TransactionResult Update(BankSettingsCollection items, bool keepCM)
        {
            return _Update(items, keepCM);
        }
        #endregion
    }
}
