/*
 * Shared base for the artikel table: plain SQL helpers for counts and data checks, plus typed
 * wrappers that pass inserts and updates to the generic AdministratieTable routines and declare
 * the queries a subclass must supply. The row-reading helpers map rows with GetEntity, which
 * creates a fresh Artikel and fills it through the inherited two-argument overload. They dispose
 * the DataSet afterwards, and a null result gives an empty collection. Select(int, bool) is built
 * on the abstract Select(IntCollection, bool), so the subclass supplies that query.
 */
using System;
using System.Data;
using System.Globalization;
using System.Collections.Generic;
using CommonTypes;
using CommonTypes.Data;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor;
using MelriNor.Data;
using Renterel.DataLayer;
using Renterel.DataLayer.Tables;

namespace Renterel.DataLayer.Tables
{
    public abstract class ArtikelTableBase : AdministratieTable
    {
        public SortMode SortMode;

        public abstract void UpdateVoorraad(string artikelnummer, CommonTypes.Entities.Decimal opFactuur);

        public int Count()
        {
            // Counts rows not flagged deleted; a null scalar result is reported as -1 rather than
            // 0.
            object d = this.Database.ExecuteScalarSql("select count(id) from artikel where deleted=0");
            if (d != null)
                return Convert.ToInt32(d, CultureInfo.InvariantCulture);
            else
                return -1;
        }

        public StringCollection GetDoubleCodes()
        {
            StringCollection c = new StringCollection();
            // Groups live rows by nummer and keeps only numbers used more than once, so articles
            // A, A, B give just A; a null nummer is skipped.
            DataSet ds = this.Database.ExecuteSql("select count(nummer) as cc,nummer from artikel where deleted=0 group by nummer having count(nummer)>1;");
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        object val = dr["nummer"];
                        if (val != DBNull.Value)
                            c.Add(val.ToString());
                    }
                }
                ds.Dispose();
            }
            return c;
        }

        public ArtikelCollection GetMissingRekNrs()
        {
            ArtikelCollection ret = new ArtikelCollection();

            // Finds articles whose omzetkaart has no matching code in rekeningschema; this query
            // does not filter on the deleted flag.
            DataSet ds = this.Database.ExecuteSql("SELECT * FROM [artikel] WHERE omzetkaart NOT IN(SELECT code FROM rekeningschema);");
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        ret.Add(GetEntity(dr));
                    }
                }
                ds.Dispose();
            }

            return ret;
        }

        public ArtikelCollection GetMissingBTWCodes()
        {
            ArtikelCollection ret = new ArtikelCollection();

            // Same check against btwgroep for btwcode, also without a deleted filter.
            DataSet ds = this.Database.ExecuteSql("SELECT * FROM [artikel] WHERE btwcode NOT IN(SELECT code FROM btwgroep);");
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        ret.Add(GetEntity(dr));
                    }
                }
                ds.Dispose();
            }

            return ret;
        }

        public abstract ArtikelCollection SelectForPopup();

        public ArtikelCollection Select(StringCollection nummers)
        {
            ArtikelCollection ret = new ArtikelCollection();

            // An empty list returns at once, so no empty IN() list is sent to the database.
            if (nummers.Count == 0)
                return ret;

            // EscapeString turns the numbers into the IN list; only live rows match.
            DataSet ds = this.Database.ExecuteSql("Select * from [artikel] where [deleted]=0 AND [nummer] IN(" + Renterel.DataLayer.Database.EscapeString(nummers) + ");");
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        ret.Add(GetEntity(dr));
                    }
                }
                ds.Dispose();
            }

            return ret;
        }

        public abstract RawTable SelectAllRaw();

        public abstract HierarchicalBaseEntityCollection SelectID(Query q, int count);

        protected ArtikelTableBase(Administratie database) : base(database) { }

        public virtual ArtikelCollection Select(Query q)
        {
            return Select(q, 0);
        }

        public abstract ArtikelCollection Select(Query q, int count);

        public virtual Artikel Select(int id, bool deleted)
        {
            // Wraps the id in a one-element collection; returns the first match, or null when none
            // is found.
            ArtikelCollection col = Select(new IntCollection(id), deleted);
            if (col.Count > 0)
                return col[0];
            else
                return null;
        }

        public abstract ArtikelCollection Select(IntCollection ids, bool deleted);

        protected abstract Dictionary<string, string> InsertUpdateValues(Artikel actualItem, bool insert, bool keepCM);

        /// <summary>
        /// Maps every row of an already loaded table, one new Artikel per row.
        /// </summary>
        internal ArtikelCollection DataTableToCollection(DataTable dt)
        {
            ArtikelCollection ret = new ArtikelCollection();

            foreach (DataRow dr in dt.Rows)
            {
                ret.Add(GetEntity(dr, new Artikel()));
            }

            return ret;
        }

        internal Artikel GetEntity(DataRow dr)
        {
            Artikel ret = new Artikel();

            GetEntity(dr, ret);

            return ret;
        }

        public TransactionResult Insert(Artikel item, bool keepCM)
        {
            // Inserts name the artikel table explicitly, while updates go through _Update without
            // a table name.
            return this._Insert(item, "artikel", keepCM);
        }

        public virtual TransactionResult Insert(ArtikelCollection items, bool keepCM)
        {
            return this._Insert(items, "artikel", keepCM);
        }

        public TransactionResult Update(Artikel item, bool keepCM)
        {
            return this._Update(item, keepCM);
        }

        public virtual TransactionResult Update(ArtikelCollection items, bool keepCM)
        {
            return this._Update(items, keepCM);
        }

        public abstract void TruncateTable();
    }
}
