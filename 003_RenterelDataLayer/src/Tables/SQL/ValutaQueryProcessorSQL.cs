/*
 * Translates ClauseEntity-based filters, sort keys and group keys into column references on the
 * [Valuta] table for queries built in a SearchCommand. Each of the three overrides recognizes the
 * same five entities (ID, Code3, Code1, Description, Deleted) and passes any other entity to the
 * QueryProcessor base. WHERE fragments are returned as strings. Sort and group columns are
 * appended to the command's OrderFields and GroupFields lists, so their order follows the order of
 * calls. ValutaQueryProcessorSQL adds nothing and uses this behaviour as is.
 */
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using CommonTypes.Interfaces;

namespace Renterel.DataLayer.Tables.SQL {
    internal abstract class ValutaQueryProcessorSQLBase : QueryProcessor {
        public override string
        ProcessClauseEntity(Clause clause, SearchCommand batchCmd) {
            switch (clause.Entity) {
                case ClauseEntity.ID:
                    // The last WhereClause argument is true only for the text columns code3, code1
                    // and description, and false for ID and deleted.
                    return new WhereClause("[Valuta].ID", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Code3:
                    return new WhereClause("[Valuta].[code3]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Code1:
                    return new WhereClause("[Valuta].[code1]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Description:
                    return new WhereClause("[Valuta].[description]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Deleted:
                    return new WhereClause("[Valuta].[deleted]", clause.MatchType, clause.Value, false).ToString();

			default:
				return base.ProcessClauseEntity(clause, batchCmd);
            }
        }

        protected override void
        ProcessOrderEntity(OrderBy item, SearchCommand batchCmd) {
            // Only Descending adds a suffix, and any other direction leaves the column bare. For
            // example, Code3 descending appends "[Valuta].[code3] DESC".
            string asc = "";
            if (item.SortingOrder == Direction.Descending) {
                asc = " DESC";
            }
			
            switch (item.Entity) {
                case ClauseEntity.ID:
                    batchCmd.OrderFields.Add("[Valuta].ID" + asc);
                    break;
                case ClauseEntity.Code3:
                    batchCmd.OrderFields.Add("[Valuta].[code3]" + asc);
                    break;
                case ClauseEntity.Code1:
                    batchCmd.OrderFields.Add("[Valuta].[code1]" + asc);
                    break;
                case ClauseEntity.Description:
                    batchCmd.OrderFields.Add("[Valuta].[description]" + asc);
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.OrderFields.Add("[Valuta].[deleted]" + asc);
                    break;

			default:
				base.ProcessOrderEntity(item, batchCmd);
				break;
            }
        }

        protected override void
        ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd) {
            switch (item.Entity) {
                case ClauseEntity.ID:
					// Group columns carry no direction suffix, unlike the ORDER BY entries above.
					batchCmd.GroupFields.Add("[Valuta].ID");
					break;
                case ClauseEntity.Code3:
					batchCmd.GroupFields.Add("[Valuta].[code3]");
					break;
                case ClauseEntity.Code1:
					batchCmd.GroupFields.Add("[Valuta].[code1]");
					break;
                case ClauseEntity.Description:
					batchCmd.GroupFields.Add("[Valuta].[description]");
					break;
                case ClauseEntity.Deleted:
					batchCmd.GroupFields.Add("[Valuta].[deleted]");
					break;

			default:
				base.ProcessGroupByEntity(item, batchCmd);
				break;
            }
        }
    }

    internal class ValutaQueryProcessorSQL : ValutaQueryProcessorSQLBase {
    }
}
