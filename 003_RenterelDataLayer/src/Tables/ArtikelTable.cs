/*
 * Looks up articles matching a Query and turns each result row into an Artikel. A search command
 * for the artikel table is capped at count rows and given the [artikel].nummer field. The clause
 * processor is initialised on it, the query clauses are applied, and the generated SQL is run.
 */
using System.Data;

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
    public abstract class ArtikelTable : ArtikelTableBase
    {
        public ArtikelCollection SelectNummer(Query q, int count)
        {
            ArtikelCollection ret = new ArtikelCollection();

            SearchCommand sc = this.Database.GetSearchCommand("[artikel]", Mode.Normal, this.Database);
            sc.Count = count;
            QueryProcessor clp = this.GetClauseProcessor();
            sc.SelectFields.Add("[artikel].nummer");
            clp.Init(sc);

            clp.ProcessQuery(sc, q);

            // A null DataSet yields an empty collection; otherwise the DataSet is disposed once
            // its rows are mapped.
            DataSet ds = this.Database.ExecuteSql(sc.GenerateSql());
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables.Count > 0)
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            ret.Add(this.GetEntity(dr));
                        }
                    }
                }
                ds.Dispose();
            }

            return ret;
        }

        protected ArtikelTable(Administratie database) : base(database) { }
    }
}
