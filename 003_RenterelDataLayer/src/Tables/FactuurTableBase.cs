/*
 * Base for the factuur table on an Administratie database. Along with the usual abstract selects,
 * write values and truncation, it adds direct SQL helpers. These helpers set the [subtype] status
 * for a set of ids, list the status values in use, count live rows of a type, and flag rows of a
 * type through [doorgeboekt]. The status and max-number update logic is abstract for subclasses.
 * Single-id lookups return null on a miss, and writes go through _Insert under factuur and through
 * _Update.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;
using MelriNor.Data;
using CommonTypes.Entities;
using CommonTypes.Data;
using CommonTypes.Clauses;
using System.Collections.Generic;
using System.Globalization;

namespace Renterel.DataLayer.Tables
{
    public abstract class FactuurTableBase 
        : AdministratieTable
    {
        #region Abstract-Extra
        /// <summary>
        /// Subclasses implement the batch status update and the highest-number lookup per boekjaar,
        /// debtor value and type.
        /// </summary>
        public abstract void UpdateStatus(List<FactUpdate> data);
        public abstract int SelectMaxFactNr(int boekjaar, long debNrVal, int type);
        #endregion

        #region Normal
        /// <summary>
        /// Writes the status into the [subtype] column for the listed ids. An empty collection is
        /// skipped, because the IN list would otherwise be empty. The collection's string form is
        /// placed directly inside IN (...).
        /// </summary>
        public void SetOrderStatus(IntCollection itemIDs, int status)
        {
            if (itemIDs.Count > 0)
            {
                Database.ExecuteNonQuerySql("UPDATE [factuur] SET [subtype]=" + status + " WHERE ID IN (" + itemIDs + ")");
            }
        }

        /// <summary>
        /// Collects the distinct non-null [subtype] values and then makes sure 0 is included even
        /// if no row uses it. For example, stored subtypes 2, 5 and NULL give {2, 5, 0}, with 0
        /// appended last when absent. The DataSet is disposed once it has been read.
        /// </summary>
        public IntCollection StatusesInUse()
        {
            IntCollection result = new IntCollection();
            DataSet ds = Database.ExecuteSql("SELECT DISTINCT [subtype] FROM [factuur]");
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        if (dr[0] != DBNull.Value)
                        {
                            result.Add(Convert.ToInt32(dr[0]));
                        }
                    }
                }
                ds.Dispose();
            }
            if (!result.Contains(0))
            {
                result.Add(0);
            }
            return result;
        }

        /// <summary>
        /// Convenience overload that passes 0 as the debtor value to the abstract three-argument
        /// version.
        /// </summary>
        public int SelectMaxFactNr(int boekjaar, int type)
        {
            return SelectMaxFactNr(boekjaar, 0, type);
        }


        /// <summary>
        /// Counts rows of the given type whose deleted flag is 0. It returns -1 only when the
        /// scalar call yields null; a type with no rows gives 0.
        /// </summary>
        public int Count(int type)
        {
            object o = Database.ExecuteScalarSql("select count(id) from factuur where deleted=0 and type=" + type);
            if (o != null)
            {
                return Convert.ToInt32(o, CultureInfo.InvariantCulture);
            }
            return -1;
        }

        /// <summary>
        /// Does nothing for an empty id list. Otherwise it sets [doorgeboekt] only on rows that are
        /// both in the list and of the given type, so listed ids of another type stay unchanged.
        /// </summary>
        public void SetDoorgeboekt(IntCollection ids, int type, int nieuwDoorgeboekt)
        {
            if (ids.Count == 0)
            {
                return;
            }
            Database.ExecuteSql("UPDATE [Factuur] SET [doorgeboekt]=" + nieuwDoorgeboekt + " WHERE [type]=" + type + " AND [id] IN (" + ids + ");");
        }
        #endregion
       
        #region Abstract
        public abstract RawTable SelectAllRaw();
        public abstract HierarchicalBaseEntityCollection SelectID(Query q, int count);
        public abstract FactuurCollection Select(Query q, int count);
        public abstract FactuurCollection Select(IntCollection ids, bool deleted);
        protected abstract System.Collections.Generic.Dictionary<string, string> InsertUpdateValues(Factuur actualItem, bool insert, bool keepCM);
        public abstract void TruncateTable();
        #endregion

        #region Construction
        protected FactuurTableBase(Administratie database)
            : base(database)
        {
        }
        #endregion

        #region Select
        public virtual FactuurCollection Select(Query q)
        {
            return Select(q, 0);
        }

        /// <summary>
        /// Returns the first factuur found for the id, or null if the id-list select returned
        /// nothing.
        /// </summary>
        public virtual Factuur Select(int id, bool deleted)
        {
            FactuurCollection items = Select(new IntCollection(id), deleted);
            if (items.Count > 0)
            {
                return items[0];
            }
            return null;
        }
        #endregion

        #region Conversion
        /// <summary>
        /// Builds a new Factuur for each DataRow, and an empty table gives an empty collection.
        /// </summary>
        internal FactuurCollection DataTableToCollection(System.Data.DataTable dt)
        {
            FactuurCollection result = new FactuurCollection();
            foreach (DataRow dr in dt.Rows)
            {
                result.Add(GetEntity(dr, new Factuur()));
            }
            return result;
        }

        /// <summary>
        /// Discards the two-argument call's return value, so that call must fill the passed Factuur
        /// in place.
        /// </summary>
        internal Factuur GetEntity(System.Data.DataRow dr)
        {
            Factuur result = new Factuur();
            GetEntity(dr, result);
            return result;
        }
        #endregion

        #region Insert
        public TransactionResult Insert(Factuur item, bool keepCM)
        {
            return _Insert(item, "factuur", keepCM);
        }

        public virtual TransactionResult Insert(FactuurCollection items, bool keepCM)
        {
            return _Insert(items, "factuur", keepCM);
        }
        #endregion

        #region Update
        public TransactionResult Update(Factuur item, bool keepCM)
        {
            return _Update(item, keepCM);
        }
        public virtual TransactionResult Update(FactuurCollection items, bool keepCM)
        {
            return _Update(items, keepCM);
        }
        #endregion
    }
}
