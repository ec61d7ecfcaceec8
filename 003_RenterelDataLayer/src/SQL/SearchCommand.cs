/*
 * Builds the SQL Server text for a search in one pass over the base class's lists: PreProcess
 * lines, SELECT list, FROM plus joins, WHERE, GROUP BY, ORDER BY, then PostProcess lines. With
 * more than one join and no grouping, it wraps the joined query in an outer SELECT on the main
 * table filtered by ID in(...), so each matching main-table row comes back once. GenerateDirect
 * adds to SelectFields and GroupFields as it runs, so a second call on the same object sees those
 * additions.
 */
using System;
using System.Text;
using MelriNor;

namespace Renterel.DataLayer.SQL
{
    public class SearchCommand : Renterel.DataLayer.SearchCommand
    {
        public SearchCommand(string tableName, Mode commandMode, Renterel.DataLayer.Database database)
            : base(tableName, commandMode, database)
        {

        }

        protected override string GenerateDirect()
        {
            StringBuilder strCommand = new StringBuilder();

            foreach (var x in PreProcess)
                strCommand.Append(x + "\r\n");

            // Special case for where the first field is *
            // wich generates an error for sqlserver
            if (SelectFields.Count == 0)
                SelectFields.Add("*");
            // With several joins, a select list without any * is passed into GroupFields, so the
            // grouped form below is used instead of the ID in( wrapper. Any field containing *
            // leaves GroupFields as it was and leads to the wrapper.
            if (Joins.Count > 1)
            {
                bool containsAsterisk = false;
                foreach (var field in SelectFields)
                {
                    if (field.Contains("*"))
                    {
                        containsAsterisk = true;
                        break;
                    }
                }
                if (!containsAsterisk)
                    GroupFields.Add(SelectFields);
            }

            // Example: TableName Orders, two joins, empty SelectFields (now *), no GroupFields and
            // Count 10 give SELECT TOP 10 Orders.* FROM Orders WHERE ID in(SELECT Orders.id FROM
            // Orders, then the joins, WHERE and ). Count is applied only in this wrapped form.
            if (GroupFields.Count == 0 && Joins.Count > 1)
            {
                if (Count > 0)
                    strCommand.Append("SELECT TOP " + Count.ToString() + " " + TableName + ".* FROM " + TableName + " WHERE ID in(");
                else
                    strCommand.Append("SELECT " + TableName + ".* FROM " + TableName + " WHERE ID in(");
            }

            strCommand.Append("SELECT ");

            // If the select filter is empty, we do a select on the current table
            // If table joins are used, we return the main table entries belonging to the main table identifier
            if (GroupFields.Count > 0)
            {
                for (int i = 0; i < GroupFields.Count; i++)
                {
                    if (i > 0)
                        strCommand.Append(",");

                    strCommand.Append(GroupFields[i]);
                }
                strCommand.Append("\r\n");
            }
            else if (Joins.Count > 1)
            {
                // The inner query returns only the main table id, which the outer ID in( filter
                // matches against.
                strCommand.Append(TableName + ".id");
            }
            else
            {
                for (int i = 0; i < SelectFields.Count; i++)
                    strCommand.Append((i > 0 ? "," : " ") + SelectFields[i]);
                strCommand.Append("\r\n");
            }

            // FROM clause
            strCommand.Append(" FROM " + TableName + "\r\n");

            foreach (var s in Joins)
                strCommand.Append(s + "\r\n");

            strCommand.Append("\r\n");
            // WHERE clause
            if (WhereClause.Length > 0)
            {
                strCommand.Append(" WHERE ");
                strCommand.Append(WhereClause.ToString());
            }
            strCommand.Append("\r\n");

            // Order columns join the GROUP BY with ASC and DESC stripped, e.g. 'Name DESC' becomes
            // Name, since SQL Server rejects ORDER BY columns that are neither grouped nor
            // aggregated. They are added after the SELECT list was written, so they appear only in
            // GROUP BY.
            if (GroupFields.Count > 0)
            {
                // if local group by
                foreach (var o in OrderFields)
                    GroupFields.Add(o.Replace(" ASC", "").Replace(" DESC", ""));

                // GROUP BY field1 ASC, field2 DESC
                strCommand.Append(" GROUP BY ");
                for (int i = 0; i < GroupFields.Count; i++)
                {
                    if (i > 0)
                        strCommand.Append(",");

                    strCommand.Append(GroupFields[i]);
                }
                strCommand.Append("\r\n");
            }

            // This is the same test that opened 'ID in('. GroupFields only grows in the branch
            // above when it is already non-empty, so the parenthesis is closed exactly when it was
            // opened. It is closed before ORDER BY so the ordering applies to the outer query.
            if (GroupFields.Count == 0 && Joins.Count > 1)
                strCommand.Append(")");

            //ORDER BY Name DESC 
            if (OrderFields.Count > 0)
            {
                strCommand.Append(" ORDER BY ");
                strCommand.Append(OrderFields.ToString());
                strCommand.Append("\r\n");
            }   

            // PostProcess lines follow the whole statement, each on its own line.
            foreach (var x in PostProcess)
                strCommand.Append(x + "\r\n");

            strCommand.Append("\r\n");
            return strCommand.ToString();
        }
    }
}
