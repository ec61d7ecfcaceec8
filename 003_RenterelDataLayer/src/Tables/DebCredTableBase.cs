/*
 * Base for the debcred table, whose rows carry a B36 code and a type and are linked into a tree
 * through ParentID. Besides the typed select, insert and update wrappers, it offers SQL helpers to
 * soft-delete records and their addresses, find the highest code, check existence and duplicates,
 * and collect a record's descendants. Soft deletion sets deleted=1 and stamps modified with the
 * current UTC time as an XML date; live rows are those with deleted=0. FlagAdresDelete has to run
 * before FlagDelete, because its subqueries only find debcred rows that are still live.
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
    public abstract class DebCredTableBase : AdministratieTable
    {
        public abstract void MoveToParent(int oldParentId, int newParentID);

        public abstract void SetItemParent(int id, int newParentID);

        public void FlagDelete(B36Collection codes)
        {
            // An empty code list returns before any SQL is sent, since IN () would not be valid.
            if (codes.Count == 0) return;
            // codes.Values is inserted as the IN list; rows already deleted keep their earlier
            // modified stamp.
            this.Database.ExecuteNonQuerySql("Update [debcred] SET deleted=1, [modified]=" + Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE code IN (" + codes.Values + ") AND deleted=0;");
        }

        public void FlagAdresDelete(B36Collection codes)
        {
            if (codes.Count == 0) return;
            // Each of the three statements soft-deletes one linked address, by adresvestigingid,
            // adresfactuurid and adresverzendid in turn. Each statement reads UtcNow again, so the
            // stamps can differ slightly.
            this.Database.ExecuteNonQuerySql("Update [adres] SET deleted=1, [modified]=" + Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (select adresvestigingid from debcred where code in (" + codes.Values + ") and deleted=0);");
            this.Database.ExecuteNonQuerySql("Update [adres] SET deleted=1, [modified]=" + Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (select adresfactuurid from debcred where code in (" + codes.Values + ") and deleted=0);");
            this.Database.ExecuteNonQuerySql("Update [adres] SET deleted=1, [modified]=" + Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (select adresverzendid from debcred where code in (" + codes.Values + ") and deleted=0);");
        }

        public abstract void DeleteDebiteur();
        public abstract void DeleteCrediteur();

        public B36 SelectMaxCode(int type)
        {
            object o;
            // Type 0 means any type; other values restrict the maximum to that type.
            if (type == 0)
                o = this.Database.ExecuteScalarSql("select max(code) from [debcred] where [deleted]=0");
            else
                o = this.Database.ExecuteScalarSql("select max(code) from [debcred] where [type]=" + type.ToString() + " and [deleted]=0");
            // No live rows give DBNull and so null; for example, codes 5 and 12 give B36(12). The
            // cast expects the provider to return the code as a 64-bit integer.
            if (o != null && o != DBNull.Value)
                return new B36((long)o);
            else
                return null;
        }

        /// <summary>
        /// Returns the record itself plus every descendant reached through ParentID; for example, 1
        /// with children 2 and 3, where 2 has child 4, gives 1, 2, 4, 3.
        /// </summary>
        public IntCollection GetForbiddenIDs(int myId, bool deleted)
        {
            IntCollection ret = new IntCollection();
            ret.Add(myId);
            ret.Add(GetChildIDs(myId, deleted));
            return ret;
        }

        public bool Exists(B36 code, int type)
        {
            // Counts live rows with this code and type; a null result counts as not existing.
            object o = this.Database.ExecuteScalarSql("select count(id) from debcred where deleted=0 and type=" + type.ToString() + " and code=" + code.Value.ToString());
            return (o != null && Convert.ToInt32(o) > 0);
        }

        public bool Exists(B36 code)
        {
            object o = this.Database.ExecuteScalarSql("select count(id) from debcred where deleted=0 and code=" + code.Value.ToString());
            return (o != null && Convert.ToInt32(o) > 0);
        }

        public int Count(int type)
        {
            // Returns -1 when the scalar result is null.
            object o = this.Database.ExecuteScalarSql("select count(id) from debcred where deleted=0 and type=" + type.ToString());
            if (o != null)
                return Convert.ToInt32(o, CultureInfo.InvariantCulture);
            else
                return -1;
        }

        /// <summary>
        /// Walks the tree depth first, adding each child and then its descendants. The deleted flag
        /// only affects how each record is looked up by id before its children are queried, and the
        /// children themselves are always filtered on Deleted=0. If the starting id is not found,
        /// the result is empty.
        /// </summary>
        protected IntCollection GetChildIDs(int id, bool deleted)
        {
            IntCollection ret = new IntCollection();

            DebCred d = Select(id, deleted);
            if (d != null)
            {
                Query q = new Query();
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ParentID, d.ID, ClauseMatchType.Equals));
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
                foreach (DebCred child in Select(q))
                {
                    ret.Add(child.ID);
                    ret.Add(GetChildIDs(child.ID, deleted));
                }
            }

            return ret;
        }

        public B36Collection GetDoubleCodes()
        {
            B36Collection c = new B36Collection();
            // Codes used by more than one live row, one entry per code; a null code is skipped.
            DataSet ds = this.Database.ExecuteSql("select count(code) as cc,code from debcred where deleted=0 group by code having count(code)>1;");
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        object val = dr["code"];
                        if (val != DBNull.Value)
                            c.Add(new B36((long)val));
                    }
                }
                ds.Dispose();
            }
            return c;
        }

        public DebCredCollection SelectIDAndType(B36Collection codes)
        {
            DebCredCollection ret = new DebCredCollection();

            if (codes.Count == 0)
                return ret;

            // Only id, parentid, type and code are loaded, so the returned DebCred objects carry
            // just those four fields.
            DataSet ds = this.Database.ExecuteSql("select id,parentid,[type],code from debcred where code in (" + codes.Values + ") AND [deleted]=0");
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables.Count > 0)
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            DebCred d = new DebCred(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
                            d.ParentID = (int) dr["parentid"];
                            d.Code = new B36(Convert.ToInt64(dr["code"]));
                            d.Type = (int) dr["type"];
                            ret.Add(d);
                        }
                    }
                }
                ds.Dispose();
            }
            if (ret.Count == 0)
                return new DebCredCollection();

            return ret;
        }

        public abstract DebCredCollection SelectForPopup(int type);

        public abstract RawTable SelectAllRaw();

        public abstract HierarchicalBaseEntityCollection SelectID(Query q, int count);

        protected DebCredTableBase(Administratie database) : base(database) { }

        public virtual DebCredCollection Select(Query q)
        {
            return Select(q, 0);
        }

        public abstract DebCredCollection Select(Query q, int count);

        public virtual DebCred Select(int id, bool deleted)
        {
            // Returns the first match for this id, or null.
            DebCredCollection col = Select(new IntCollection(id), deleted);
            if (col.Count > 0)
                return col[0];
            else
                return null;
        }

        public abstract DebCredCollection Select(IntCollection ids, bool deleted);

        protected abstract Dictionary<string, string> InsertUpdateValues(DebCred actualItem, bool insert, bool keepCM);

        /// <summary>
        /// One new DebCred per row of an already loaded table.
        /// </summary>
        internal DebCredCollection DataTableToCollection(DataTable dt)
        {
            DebCredCollection ret = new DebCredCollection();

            foreach (DataRow dr in dt.Rows)
            {
                ret.Add(GetEntity(dr, new DebCred()));
            }

            return ret;
        }

        internal DebCred GetEntity(DataRow dr)
        {
            DebCred ret = new DebCred();

            GetEntity(dr, ret);

            return ret;
        }

        public TransactionResult Insert(DebCred item, bool keepCM)
        {
            // Inserts pass the debcred table name; updates take none.
            return this._Insert(item, "debcred", keepCM);
        }

        public virtual TransactionResult Insert(DebCredCollection items, bool keepCM)
        {
            return this._Insert(items, "debcred", keepCM);
        }

        public TransactionResult Update(DebCred item, bool keepCM)
        {
            return this._Update(item, keepCM);
        }

        public virtual TransactionResult Update(DebCredCollection items, bool keepCM)
        {
            return this._Update(items, keepCM);
        }

        public abstract void TruncateTable();
    }
}
