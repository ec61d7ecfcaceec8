/*
 * Builds the SQLite SELECT text from state held by the base SearchCommand, writing it in this
 * order: PreProcess lines, select or group fields, FROM and joins, WHERE, GROUP BY, ORDER BY,
 * LIMIT and PostProcess lines. With more than one join and no grouping, the joined query selects
 * only TableName.id and is wrapped in an IN subquery over TableName, so each matching row comes
 * back once.
 */
using System;
using System.Globalization;
using System.Text;
using CommonTypes.Clauses;

namespace Renterel.DataLayer.SQLite
{
	public class SearchCommand: Renterel.DataLayer.SearchCommand
	{

		public SearchCommand(string tableName, Mode commandMode, Renterel.DataLayer.Database database):
			base(tableName, commandMode, database)
		{
		}

		protected override string GenerateDirect()
		{
			StringBuilder sb = new StringBuilder();
			foreach(string s in PreProcess)
			{
				sb.Append(s + "\r\n");
			}

			// This changes SelectFields itself, so the * stays on the command after this call.
			if(SelectFields.Count == 0)
				SelectFields.Add("*");

			// With several joins and no field containing *, the select fields are added to
			// GroupFields, so the query groups by them instead of using the IN wrapper.
			if(Joins.Count > 1)
			{
				// Check for * to distinguish safe cases
				bool contains_star = false;
				foreach(string f in SelectFields)
				{
					if(f.Contains("*"))
					{
						contains_star = true;
						break;
					}
				}

				if(!contains_star)
				{
					GroupFields.Add(SelectFields);
				}
			}

			// Don't include this clause if we know we have a GROUP BY clause 
			if(GroupFields.Count == 0 && Joins.Count > 1) 
			{
				// For table T with two joins and *, this yields SELECT T.* FROM T WHERE ID
				// in(SELECT T.id FROM T <joins> WHERE ...).
				sb.Append(@"SELECT " + TableName + @".* FROM " + TableName + @" WHERE ID in(");
			}

			sb.Append("SELECT ");
			if(GroupFields.Count > 0)
			{
				for(int i = 0; i < GroupFields.Count; i++)
				{
					if(i > 0)
						sb.Append(",");
					sb.Append(GroupFields[i]);
				}
				sb.Append("\r\n");
			}
			else if(Joins.Count > 1)
			{
				sb.Append(TableName + ".id");
			}
			else
			{
				for(int i = 0; i < SelectFields.Count; i++)
				{
					sb.Append((i > 0?",":" ") + SelectFields[i]);
				}
				sb.Append("\r\n");
			}

			sb.Append(" FROM " + TableName + "\r\n");

			foreach(string s in Joins)
			{
				sb.Append(s + "\r\n");
			}
			sb.Append("\r\n");

			if(WhereClause.Length > 0)
			{
				sb.Append(" WHERE "); 
				sb.Append(WhereClause.ToString());
			}
			sb.Append("\r\n");

			if(GroupFields.Count > 0)
			{
				sb.Append(" GROUP BY ");
				for(int i = 0; i < GroupFields.Count; i++)
				{
					if(i > 0)
						sb.Append(",");
					sb.Append(GroupFields[i]);
				}
				sb.Append("\r\n");
			}

			if(GroupFields.Count == 0 && Joins.Count > 1)
			{
				sb.Append(")");
			}

			// ORDER BY and LIMIT follow the closing parenthesis, so in the wrapped form they apply
			// to the outer query.
			if(OrderFields.Count > 0)
			{
				sb.Append(" ORDER BY ");
				sb.Append(OrderFields.ToString());
				sb.Append("\r\n");
			}

			// A Count of zero or less adds no LIMIT.
			if(Count > 0)
			{
				// Limit
				sb.Append(" LIMIT " + Count.ToString(CultureInfo.InvariantCulture));
			}

			foreach(string s in PostProcess)
			{
				sb.Append(s + "\r\n");
			}
			sb.Append("\r\n");

			return sb.ToString();
		}
	}
}
