/*
 * Reads and writes the FactuurNummer, OrderNummer and BonNummer counters kept on boekjaar rows, on
 * top of the usual typed query, insert and update wrappers. Each setter selects matching live
 * years with a Query and updates them one at a time with keepCM false, discarding the
 * TransactionResult. Each getter asks for at most one live year and falls back to 1 when nothing
 * matches. The two-argument setters target one Jaar, while the one-argument setters overwrite the
 * counter on every live year.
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
    public abstract class BoekjaarTableBase : AdministratieTable
    {
        /// <summary>
        /// Writes the invoice sequence number onto the live fiscal year with this Jaar; an unknown or
        /// deleted year changes nothing.
        /// </summary>
        public void SetFactuurVolgNr(int boekjaar, int nummer)
        {
            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Jaar, boekjaar, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            // If several live rows share this Jaar, each one is updated to the same number.
            foreach (Boekjaar boekjr in this.Select(q))
            {
                boekjr.FactuurNummer = nummer;
                this.Update(boekjr, false);
            }
        }

        /// <summary>
        /// Sets FactuurNummer on every live fiscal year, not just one; with two live years, both
        /// end up holding nummer.
        /// </summary>
        public void SetFactuurVolgNr(int nummer)
        {
            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            foreach (Boekjaar boekjr in this.Select(q))
            {
                boekjr.FactuurNummer = nummer;
                this.Update(boekjr, false);
            }
        }

        /// <summary>
        /// Returns FactuurNummer of the first live year with this Jaar, or 1 when none matches.
        /// </summary>
        public int GetFactuurVolgNr(int boekjaar)
        {
            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Jaar, boekjaar, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            // Count 1 limits the select to a single row; with duplicate years only the first one
            // returned is read.
            BoekjaarCollection col = this.Select(q, 1);
            if (col.Count > 0) return col[0].FactuurNummer;

            return 1;
        }

        /// <summary>
        /// Same pattern as SetFactuurVolgNr(int, int), writing OrderNummer; every live row with
        /// this Jaar is updated.
        /// </summary>
        public void SetOrderVolgNr(int boekjaar, int nummer)
        {
            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Jaar, boekjaar, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            foreach (Boekjaar boekjr in this.Select(q))
            {
                boekjr.OrderNummer = nummer;
                this.Update(boekjr, false);
            }
        }

        /// <summary>
        /// Overwrites OrderNummer on every live year.
        /// </summary>
        public void SetOrderVolgNr(int nummer)
        {
            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            foreach (Boekjaar boekjr in this.Select(q))
            {
                boekjr.OrderNummer = nummer;
                this.Update(boekjr, false);
            }
        }

        /// <summary>
        /// Defaults to 1 when there is no live year with this Jaar.
        /// </summary>
        public int GetOrderVolgNr(int boekjaar)
        {
            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Jaar, boekjaar, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            BoekjaarCollection col = this.Select(q, 1);
            if (col.Count == 0) return 1;
            return col[0].OrderNummer;
        }




        /// <summary>
        /// Writes BonNummer on each live year with this Jaar; an unknown or deleted year changes
        /// nothing.
        /// </summary>
        public void SetContantbonVolgNr(int boekjaar, int nummer)
        {
            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Jaar, boekjaar, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            foreach (Boekjaar boekjr in this.Select(q))
            {
                boekjr.BonNummer = nummer;
                this.Update(boekjr, false);
            }
        }

        /// <summary>
        /// Overwrites BonNummer on every live year.
        /// </summary>
        public void SetContantbonVolgNr(int nummer)
        {
            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            foreach (Boekjaar boekjr in this.Select(q))
            {
                boekjr.BonNummer = nummer;
                this.Update(boekjr, false);
            }
        }

        /// <summary>
        /// Defaults to 1 when there is no live year with this Jaar.
        /// </summary>
        public int GetContantbonVolgNr(int boekjaar)
        {
            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Jaar, boekjaar, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            BoekjaarCollection col = this.Select(q, 1);
            if (col.Count == 0) return 1;
            return col[0].BonNummer;
        }




        public abstract void ClearActief();
        public abstract void SetActief(int id);
        public abstract RawTable SelectAllRaw();

        public abstract HierarchicalBaseEntityCollection SelectID(Query q, int count);
        
        protected BoekjaarTableBase(Administratie database) : base(database) { }

        /// <summary>
        /// Passes count 0 to the abstract overload, whereas the counter getters pass count 1.
        /// </summary>
        public virtual BoekjaarCollection Select(Query q)
        {
            return Select(q, 0);
        }

        public abstract BoekjaarCollection Select(Query q, int count);

        /// <summary>
        /// Returns the first row for this id, or null if none; deleted is passed through to the
        /// collection query.
        /// </summary>
        public virtual Boekjaar Select(int id, bool deleted)
        {
            BoekjaarCollection col = Select(new IntCollection(id), deleted);
            if (col.Count > 0)
                return col[0];
            else
                return null;
        }

        public abstract BoekjaarCollection Select(IntCollection ids, bool deleted);

        protected abstract Dictionary<string, string> InsertUpdateValues(Boekjaar actualItem, bool insert, bool keepCM);

        /// <summary>
        /// One new Boekjaar per row of an already loaded table.
        /// </summary>
        internal BoekjaarCollection DataTableToCollection(DataTable dt)
        {
            BoekjaarCollection ret = new BoekjaarCollection();

            foreach (DataRow dr in dt.Rows)
            {
                ret.Add(GetEntity(dr, new Boekjaar()));
            }

            return ret;
        }

        internal Boekjaar GetEntity(DataRow dr)
        {
            Boekjaar ret = new Boekjaar();

            GetEntity(dr, ret);

            return ret;
        }

        public TransactionResult Insert(Boekjaar item, bool keepCM)
        {
            // Inserts pass the boekjaar table name; updates do not.
            return this._Insert(item, "boekjaar", keepCM);
        }

        public virtual TransactionResult Insert(BoekjaarCollection items, bool keepCM)
        {
            return this._Insert(items, "boekjaar", keepCM);
        }

        public TransactionResult Update(Boekjaar item, bool keepCM)
        {
            return this._Update(item, keepCM);
        }

        public virtual TransactionResult Update(BoekjaarCollection items, bool keepCM)
        {
            return this._Update(items, keepCM);
        }

        public abstract void TruncateTable();
    }
}
