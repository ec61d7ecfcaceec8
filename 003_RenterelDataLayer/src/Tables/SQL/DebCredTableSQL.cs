/*
 * Debtor/creditor table for SQL, plus a query processor that sorts and filters on the location
 * address. The table methods send direct statements for popup lists, for changing parentid, and
 * for bulk deletes of type 1 or type 2 rows. The processor maps four address entities onto the
 * adres table, joined under the alias vestiging through adresvestigingid. All other entities go to
 * the base processor.
 */
using System;
using MelriNor.Data;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;

namespace Renterel.DataLayer.Tables.SQL
{
    public class DebCredTableSQL : DebCredTableSQLBase
    {

        /// <summary>
        /// Select all records valid for a select popup
        /// </summary>
        /// <param name="type">Type of records (1 debCred, 2 CrediteurBox)</param>
        /// <returns>Those records as a DebCredCollection</returns>
        public override DebCredCollection SelectForPopup(int type)
        {
            // Only records of the requested type are returned, ordered by code.
            DebCredCollection result = new DebCredCollection();

            // The type is passed as the @type parameter instead of being concatenated into the SQL
            // text.
            System.Collections.Generic.List<System.Data.Common.DbParameter> prms = new System.Collections.Generic.List<System.Data.Common.DbParameter>();
            prms.Add(Database.CreateParameter("@type", type));
            System.Data.DataSet ds = Database.ExecuteSql("SELECT code,zoekcode,naam FROM DebCred WHERE deleted=0 AND [type]=@type ORDER BY code", prms, null);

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

        public override void SetItemParent(int id, int newParentID)
        {
            // Only this row's parentid changes, so its own children keep pointing to it and move
            // along with it.
            Database.ExecuteNonQuerySql("UPDATE [debcred] SET parentid=" + newParentID.ToString() + " WHERE id=" + id.ToString() + ";");
        }

        public override void MoveToParent(int oldParentId, int newParentID)
        {
            // Moves every direct child of oldParentId in one statement. Deeper descendants keep
            // their parent, so whole subtrees move together.
            Database.ExecuteNonQuerySql("UPDATE [debcred] SET parentid=" + newParentID.ToString() + " WHERE parentid=" + oldParentId.ToString() + ";");
        }

        public override void DeleteDebiteur()
        {
            // Removes every type 1 row, including rows flagged deleted. Their adres rows are left
            // in place.
            Database.ExecuteNonQuerySql("DELETE FROM [debcred] WHERE [type]=1");
        }

        public override void DeleteCrediteur()
        {
            // Removes every type 2 row, including rows flagged deleted. Their adres rows are left
            // in place.
            Database.ExecuteNonQuerySql("DELETE FROM [debcred] WHERE [type]=2");
        }

        public DebCredTableSQL(Administratie database)
            : base(database)
        {
        }
    }
    
    /// <summary>
    /// Adds the join and the ORDER BY or WHERE text for a debcred row's location address. Entities
    /// it does not handle fall through to DebCredQueryProcessorSQLBase.
    /// </summary>
    internal class DebCredQueryProcessorSQL : DebCredQueryProcessorSQLBase
    {
        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            // dir stays empty for ascending order, so the database's default ascending order
            // applies.
            string dir = "";

            if (item.SortingOrder == Direction.Descending)
            {
                dir = " DESC";
            }

            switch (item.Entity)
            {
                case ClauseEntity.AdresVestigingPlaats:
                    {
                        // A left join keeps rows that have no matching location address.
                        batchCmd.Joins.Add("LEFT JOIN [adres] AS [vestiging] on [vestiging].[id]=[debcred].[adresvestigingid]");
                        // A descending sort on place adds "[vestiging].[plaats] DESC".
                        batchCmd.OrderFields.Add("[vestiging].[plaats]" + dir);
                    }
                    break;
                case ClauseEntity.AdresVestigingPostcode:
                    {
                        // Every address case adds the same join text, so the alias vestiging
                        // always refers to the adresvestigingid address, whichever entity is used.
                        batchCmd.Joins.Add("LEFT JOIN [adres] AS [vestiging] on [vestiging].[id]=[debcred].[adresvestigingid]");
                        batchCmd.OrderFields.Add("[vestiging].[postcode]" + dir);
                    } 
                    break;
                case ClauseEntity.AdresVestigingAdres:
                    {
                        batchCmd.Joins.Add("LEFT JOIN [adres] AS [vestiging] on [vestiging].[id]=[debcred].[adresvestigingid]");
                        batchCmd.OrderFields.Add("[vestiging].[adres]" + dir);
                    } 
                    break;
                case ClauseEntity.AdresVestigingNaam1:
                    {
                        batchCmd.Joins.Add("LEFT JOIN [adres] AS [vestiging] on [vestiging].[id]=[debcred].[adresvestigingid]");
                        // AdresVestigingNaam1 sorts on the naam column of the joined address.
                        batchCmd.OrderFields.Add("[vestiging].[naam]" + dir);
                    } 
                    break;
                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }


        /// <summary>
        /// Returns the WHERE fragment for one clause. As a side effect, it also adds the join that
        /// the fragment needs to batchCmd.
        /// </summary>
        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            WhereClause whereclause;

            switch (clause.Entity)
            {
                case ClauseEntity.AdresVestigingPlaats:
                    batchCmd.Joins.Add("LEFT JOIN [adres] AS [vestiging] on [vestiging].[id]=[debcred].[adresvestigingid]");

                    // The match type and value come straight from the clause. Only the column name
                    // is chosen here.
                    whereclause = new WhereClause("[vestiging].plaats", clause.MatchType, clause.Value, true);
                    break;
                case ClauseEntity.AdresVestigingPostcode:
                    batchCmd.Joins.Add("LEFT JOIN [adres] AS [vestiging] on [vestiging].[id]=[debcred].[adresvestigingid]");

                    whereclause = new WhereClause("[vestiging].postcode", clause.MatchType, clause.Value, true);
                    break;
                case ClauseEntity.AdresVestigingAdres:
                    batchCmd.Joins.Add("LEFT JOIN [adres] AS [vestiging] on [vestiging].[id]=[debcred].[adresvestigingid]");

                    whereclause = new WhereClause("[vestiging].adres", clause.MatchType, clause.Value, true);
                    break;
                case ClauseEntity.AdresVestigingNaam1:
                    batchCmd.Joins.Add("LEFT JOIN [adres] AS [vestiging] on [vestiging].[id]=[debcred].[adresvestigingid]");

                    // Filters on naam, the same column that AdresVestigingNaam1 sorts on.
                    whereclause = new WhereClause("[vestiging].naam", clause.MatchType, clause.Value, true);
                    break;
                default:
                    // Other entities return the base processor's fragment directly, without
                    // building a WhereClause here.
                    return base.ProcessClauseEntity(clause, batchCmd);
            }

            return whereclause.ToString();
        }
    }
}
