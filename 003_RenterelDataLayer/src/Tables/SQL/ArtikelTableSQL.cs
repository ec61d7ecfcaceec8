/*
 * Article table for SQL databases. It supplies a short list for popups, lowers stock after
 * invoicing, and makes ordering by article number follow the table's SortMode. SelectForPopup
 * picks the ORDER BY column itself. GetClauseProcessor copies SortMode into an
 * ArtikelQueryProcessorSQL so that generic queries sort Nummer the same way. UpdateVoorraad reads
 * current stock through the base Select and writes back the reduced value.
 */
using System;
using MelriNor.Data;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;

namespace Renterel.DataLayer.Tables.SQL
{
    public class ArtikelTableSQL : ArtikelTableSQLBase
    {
        public override ArtikelCollection SelectForPopup()
        {
            ArtikelCollection result = new ArtikelCollection();

            string sql = "";

            // SortMode.Numeriek orders by the sortnumeriek column, and any other mode orders by
            // nummer. Only nummer and omschrijving are selected, and deleted articles are
            // excluded.
            if (this.SortMode == SortMode.Numeriek)
            {
                sql = "SELECT nummer,omschrijving FROM Artikel WHERE deleted=0 ORDER BY sortnumeriek";
            }
            else
            {
                sql = "SELECT nummer,omschrijving FROM Artikel WHERE deleted=0 ORDER BY nummer";
            }

            System.Data.DataSet ds = this.Database.ExecuteSql(sql);

            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    // If there are no tables, the empty collection created above is returned.
                    result = this.DataTableToCollection(ds.Tables[0]);
                }
                ds.Dispose();
            }

            return result;
        }

        public override void UpdateVoorraad(string artikelnummer, CommonTypes.Entities.Decimal opFactuur)
        {
            // An empty article number does nothing.
            if (artikelnummer.Length > 0)
            {
                Query query = new Query();
                query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Nummer, artikelnummer, ClauseMatchType.Equals));
                query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));

                // Looks up the non-deleted article with exactly this number. Only the first
                // article in the result is used.
                ArtikelCollection artL = Select(query, 1);

                if (artL.Count > 0)
                {
                    // New stock is current stock minus the invoiced quantity, so 10 - 3 gives 7. A
                    // negative opFactuur raises the stock.
                    CommonTypes.Entities.Decimal huidigVoorraad = artL[0].Voorraad - opFactuur;
                    Database.ExecuteNonQuerySql("UPDATE [artikel] SET [voorraad]=" + MelriNor.Conversions.ToXmlDecimal(huidigVoorraad.Value) + " WHERE [nummer]=" + Database.EscapeString(artikelnummer));
                }
            }
        }

        protected override QueryProcessor GetClauseProcessor()
        {
            // The cast expects the base to return an ArtikelQueryProcessorSQL and throws
            // InvalidCastException otherwise. Copying SortMode here makes generic queries that
            // sort on Nummer order the same way as the popup.
            ArtikelQueryProcessorSQL processor = (ArtikelQueryProcessorSQL)base.GetClauseProcessor();
            processor.SortMode = this.SortMode;

            return processor;
        }

        public ArtikelTableSQL(Administratie database)
            : base(database)
        {
        }
    }

    internal class ArtikelQueryProcessorSQL : ArtikelQueryProcessorSQLBase
    {
        /// <summary>
        /// ArtikelTableSQL.GetClauseProcessor sets this field before the processor is used. Until
        /// then it holds the enum's default value.
        /// </summary>
        public SortMode SortMode;

        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            // dir stays empty for ascending order, so the database's default ascending order
            // applies.
            string dir = "";

            if (item.SortingOrder == Direction.Descending)
            {
                dir = " desc";
            }

            switch (item.Entity)
            {
                case ClauseEntity.Nummer:
                    {
                        // For example, a descending numeric sort adds "[artikel].[sortnumeriek]
                        // desc".
                        if (this.SortMode == SortMode.Numeriek)
                        {
                            batchCmd.OrderFields.Add("[artikel].[sortnumeriek]" + dir);
                        }
                        else
                        {
                            batchCmd.OrderFields.Add("[artikel].[nummer]" + dir);
                        }
                    }
                    break;
                // Every other entity gets the base processor's ordering.
                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }
    }
}
