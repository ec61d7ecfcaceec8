/*
 * Base for the exchangerate table on an Administratie database. Its specific functions delete
 * rates with raw SQL keyed on the [from] and [to] currency codes, and they remove rates whose
 * codes no longer appear in valuta.code3. The rest follows the shared table pattern: abstract
 * selects and write values for subclasses, null-on-miss single lookups, row conversion, and
 * inserts through _Insert under the name ExchangeRate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MelriNor.Data;
using CommonTypes.Entities;
using CommonTypes.Data;
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables
{
    public abstract class ExchangeRateTableBase 
        : AdministratieTable
    {
        #region Specific Functions
        /// <summary>
        /// Upper-cases both codes with the invariant culture before escaping them, so only rows
        /// stored in upper case can match. For example, "eur" and "usd" become EUR and USD. Only
        /// that exact direction is deleted, and the USD-to-EUR row stays.
        /// </summary>
        public void Delete(string from, string to)
        {
            Database.ExecuteNonQuerySql("delete from exchangerate where [from]=" + Database.EscapeString(from.ToUpper(System.Globalization.CultureInfo.InvariantCulture)) +
                " and [to]=" + Database.EscapeString(to.ToUpper(System.Globalization.CultureInfo.InvariantCulture)) + ";\r\n");
        }
        /// <summary>
        /// Removes every rate where the code appears on either side. For example, code "gbp"
        /// deletes both GBP-to-EUR and EUR-to-GBP.
        /// </summary>
        public void DeleteForCode(string code)
        {
            Database.ExecuteNonQuerySql("delete from exchangerate where [from]=" + Database.EscapeString(code.ToUpper(System.Globalization.CultureInfo.InvariantCulture)) +
                " or [to]=" + Database.EscapeString(code.ToUpper(System.Globalization.CultureInfo.InvariantCulture)) + ";\r\n");
        }

        /// <summary>
        /// Runs two separate statements, one for [from] and one for [to]. A rate is dropped when
        /// either of its codes is missing from valuta.code3.
        /// </summary>
        public void Cleanup()
        {
            Database.ExecuteNonQuerySql("delete from exchangerate where [from] not in (select code3 from valuta);\r\n");
            Database.ExecuteNonQuerySql("delete from exchangerate where [to] not in (select code3 from valuta);\r\n");
        }
        #endregion

        #region Construction
        protected ExchangeRateTableBase(Administratie database)
            : base(database)
        {
        }
        #endregion

        #region Abstract
        public abstract RawTable SelectAllRaw();
        public abstract HierarchicalBaseEntityCollection SelectID(Query q, int count);
        public abstract ExchangeRateCollection Select(Query q, int count);
        public abstract ExchangeRateCollection Select(IntCollection ids, bool deleted);
        protected abstract System.Collections.Generic.Dictionary<string, string> InsertUpdateValues(ExchangeRate actualItem, bool insert, bool keepCM);
        public abstract void TruncateTable();
        #endregion

        #region Select
        public virtual ExchangeRateCollection Select(Query q)
        {
            return Select(q, 0);
        }

        /// <summary>
        /// Single-id lookup through the id-list overload. It returns the first element, or null
        /// when no rate matched.
        /// </summary>
        public virtual ExchangeRate Select(int id, bool deleted)
        {
            ExchangeRateCollection items = Select(new IntCollection(id), deleted);
            if (items.Count > 0)
            {
                return items[0];
            }
            return null;
        }
        #endregion

        #region Conversion
        /// <summary>
        /// Builds one new ExchangeRate per DataRow, so an empty table gives an empty collection.
        /// </summary>
        internal ExchangeRateCollection DataTableToCollection(System.Data.DataTable dt)
        {
            ExchangeRateCollection result = new ExchangeRateCollection();
            foreach (DataRow dr in dt.Rows)
            {
                result.Add(GetEntity(dr, new ExchangeRate()));
            }
            return result;
        }

        /// <summary>
        /// Returns its own instance and discards the two-argument call's return value, which means
        /// that call must fill the object in place.
        /// </summary>
        internal ExchangeRate GetEntity(System.Data.DataRow dr)
        {
            ExchangeRate result = new ExchangeRate();
            GetEntity(dr, result);
            return result;
        }
        #endregion

        #region Insert
        public TransactionResult Insert(ExchangeRate item, bool keepCM)
        {
            // The table name is passed in mixed case, while the SQL in the delete methods above
            // uses lower case.
            return _Insert(item, "ExchangeRate", keepCM);
        }

        public virtual TransactionResult Insert(ExchangeRateCollection items, bool keepCM)
        {
            return _Insert(items, "ExchangeRate", keepCM);
        }
        #endregion

        #region Update
        public TransactionResult Update(ExchangeRate item, bool keepCM)
        {
            return _Update(item, keepCM);
        }
        public virtual TransactionResult Update(ExchangeRateCollection items, bool keepCM)
        {
            return _Update(items, keepCM);
        }
        #endregion
    }
}
