/*
 * Turns a Query into parts of a SearchCommand. ProcessQuery appends WHERE text built recursively
 * from the clause tree, then adds ORDER BY and GROUP BY fields, then copies the query's select
 * fields only if grouping added none. The base class maps just the Never and Always clause
 * entities and the ID entity for ordering and grouping; the virtual methods let subclasses map
 * others. GetNextJoinKey hands out decreasing negative numbers from per-instance state.
 */
using System.Collections.Generic;
using System.Text;
using CommonTypes.Clauses;
using CommonTypes.Exceptions;
using CommonTypes.Interfaces;
using CommonTypes.Log;

using MelriNor.Data;


namespace Renterel.DataLayer
{
    public class QueryProcessor : IQueryProcessor
    {
        /// <summary>
        /// Starts at 0 and only goes down, so the first key from GetNextJoinKey is -1, then -2, and
        /// so on.
        /// </summary>
        int joinKey;
        #region entity handling methods
        /// <summary>
        /// Gives an always-false or always-true condition for Never and Always and empty text for
        /// anything else; ProcessClauses drops empty text, so an unmapped clause disappears instead
        /// of leaving "()" or a stray AND/OR.
        /// </summary>
        public virtual string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            switch (clause.Entity)
            {
                case ClauseEntity.Never:
                    return " 0=1";
                case ClauseEntity.Always:
                    return " 1=1";
            }
            return "";
        }
        /// <summary>
        /// For initialization prior to ordering and grouping. Can be overridden
        /// </summary>
        public virtual void Init(SearchCommand batchCmd)
        {
        }

        /// <summary>
        /// An item is skipped if an earlier item has the same Entity, so the first one wins,
        /// direction included: [ID ascending, ID descending] adds only "ID". The check compares
        /// against all earlier items, so its cost grows with the square of the list length.
        /// </summary>
        private void ProcessOrderEntities(List<OrderBy> items, SearchCommand batchCmd)
        {
            for (int i =0; i< items.Count; i++)
            {
                bool isSpecial = false;
                for (int j = 0; j < i; j++)
                {
                    if (items[i].Entity == items[j].Entity)
                    {
                        isSpecial = true;
                        break;
                    }
                }
                if (!isSpecial)
                    ProcessOrderEntity(items[i], batchCmd);                
            }
        }

        /// <summary>
        /// Only ID is mapped here; other entities add nothing unless a subclass overrides this.
        /// </summary>
        protected virtual void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            string sorting = "";
            if (item.SortingOrder == Direction.Descending) sorting = " DESC";
            if (item.Entity == ClauseEntity.ID)
            {
                batchCmd.OrderFields.Add("ID" + sorting);
            }
        }
                
        private void ProcessGroupByEntities(List<GroupBy> items, SearchCommand batchCmd)
        {
            foreach (GroupBy item in items)
                ProcessGroupByEntity(item, batchCmd);
        }

        protected virtual void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {
            if (item.Entity == ClauseEntity.ID)
            {
                batchCmd.GroupFields.Add("ID");
            }
        }
        #endregion
        public void ProcessQuery(SearchCommand batchCmd, Query query)
        {
            batchCmd.WhereClause.Append(ProcessClauses(batchCmd, query.Clauses, 0));
            ProcessOrderEntities(query.OrderBy, batchCmd);
            ProcessGroupByEntities(query.GroupBy, batchCmd);
            // Select fields are copied only when no group field was added, so a grouped query
            // keeps just what the group-by step put in.
            if (batchCmd.GroupFields.Count == 0 && query.SelectFields.Count > 0)
                batchCmd.SelectFields.Add(query.SelectFields);            
        }

        /// <summary>
        /// Builds text for one level: nested collections first, each wrapped in parentheses, then
        /// this level's own clauses, joined by OR or AND as ClauseType says, with tabs set by
        /// depth. Two Always clauses under AND at depth 0 give "\r\n\t( 1=1)\r\n AND \r\n\t( 1=1)".
        /// </summary>
        internal string ProcessClauses(SearchCommand batchCmd, ClauseCollection clauses, int depth)
        {
            StringBuilder builder = new StringBuilder();

            foreach (ClauseCollection clausesProcess in clauses.InnerClauses)
                if (!clausesProcess.IsEmpty())
                {
                    string tmp = ProcessClauses(batchCmd, clausesProcess, depth + 1);
                    // Empty results are skipped, so an unmapped subtree adds neither "()" nor an
                    // operator.
                    if (tmp.Length > 0)
                    {
                        // The operator goes in only after some earlier part has been written, so
                        // the text never starts with AND or OR.
                        if (builder.Length > 0)
                        {
                            if (clauses.ClauseType == ClauseCombinationType.Or)
                                builder.Append("\r\n" + "".PadLeft(depth, '\t') + " OR ");
                            else
                                builder.Append("\r\n" + "".PadLeft(depth, '\t') + " AND ");
                        }
                        builder.Append("\r\n" + "".PadLeft(depth + 1, '\t') + "(");
                        builder.Append(tmp);
                        builder.Append("\r\n" + "".PadLeft(depth + 1, '\t') + ")");
                    }
                }
            foreach (Clause clause in clauses.InnerClause)
                if (!clause.IsEmpty())
                {
                    string tmp = ProcessClause(batchCmd, clause);
                    if (tmp.Length > 0)
                    {
                        if (builder.Length > 0)
                        {
                            if (clauses.ClauseType == ClauseCombinationType.Or)
                                builder.Append("\r\n" + "".PadLeft(depth, '\t') + " OR ");
                            else
                                builder.Append("\r\n" + "".PadLeft(depth, '\t') + " AND ");
                        }

                        builder.Append("\r\n" + "".PadLeft(depth + 1, '\t') + "(" + tmp + ")");
                    }
                }

            return builder.ToString();
        }

        private string ProcessClause(SearchCommand batchCmd, Clause clause)
        {
            return ProcessClauseEntity(clause, batchCmd);
        }

        /// <summary>
        /// Each call moves the shared counter down by one, so keys from one instance never repeat.
        /// </summary>
        protected int GetNextJoinKey()
        {
            joinKey = joinKey - 1;
            return joinKey;
        }
    }
}
