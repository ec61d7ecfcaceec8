/*
 * Models a query as a tree of clauses. A ClauseCollection holds its own clauses plus nested
 * collections combined by ClauseType, and its emptiness test, XML output, removal, lookup, cloning
 * and flattening all recurse through the nested collections. Query wraps one such tree with
 * ordering and grouping entries and writes them all into one XML string, with GroupBy giving one
 * element per entity.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MelriNor.Data;

namespace CommonTypes.Clauses
{
#region Clause Collection
	/// <summary>
	/// Nested collections and direct clauses are kept in separate lists, and the recursive members
	/// visit both, so a clause can sit at any depth.
	/// </summary>
	public class ClauseCollection
	{
		public ClauseCombinationType ClauseType;
		public List<ClauseCollection> InnerClauses;
		public List<Clause> InnerClause;

		public ClauseCollection()
		{
			InnerClauses = new List<ClauseCollection>();
			InnerClause = new List<Clause>();
		}
		public ClauseCollection(Clause clause)
			: this()
		{	this.InnerClause.Add(clause); }
		/// <summary>
		/// Determines whether or not the current instance is empty (does not contain any clauses)
		/// </summary>
		public bool IsEmpty()
		{
			foreach (var innerClause in InnerClause)
			{
				if (!innerClause.IsEmpty())
				{ return false; }
			}
			foreach (var clauses in InnerClauses)
			{
				if (!clauses.IsEmpty())
				{ return false; }
			}
			// A collection with no clauses and no nested collections counts as empty, since both
			// loops fall through to here.
			return true;
		}

		public string ToXml()
		{
			// Nested collections are written before this level's own clauses, which is the reverse
			// of the order AllClauses uses.
			StringBuilder builder = new StringBuilder("<clauses type=\"" + this.ClauseType.ToString() + "\">");
			foreach (var cluases in InnerClauses)
			{
				builder.Append(cluases.ToXml());
			}
			foreach (var clause in InnerClause)
			{
				builder.Append(clause.ToXml());
			}
			builder.Append("</clauses>");

			return builder.ToString();
		}

		/// <summary>
		/// Removes matching clauses at every depth, comparing entities with ==; nested collections
		/// left empty by this stay in place.
		/// </summary>
		public bool RemoveClause(ClauseEntity clauseEntity)
		{
			foreach (ClauseCollection clauses in InnerClauses)
			{
				clauses.RemoveClause(clauseEntity);
			}
			// Iterates backwards so that RemoveAt does not shift the indices still to be checked.
			for (int i = InnerClause.Count - 1; i >= 0; i--)
			{
				if (InnerClause[i].Entity == clauseEntity)
				{ InnerClause.RemoveAt(i); }
			}
			return false;
		}

		public bool Contains(ClauseEntity clauseEntity)
		{
			bool isInClause = false;
			// Nested collections are searched before direct clauses, and the search stops at the
			// first match at any depth.
			foreach (var clauses in InnerClauses)
			{
				isInClause = clauses.Contains(clauseEntity);
				if (isInClause)
				{ return isInClause; }
			}
			foreach (var clause in InnerClause)
			{
				if (clause.Entity == clauseEntity)
				{ return true; }
			}
			return false;
		}

		/// <summary>
		/// Builds a separate tree: each nested collection is cloned recursively and each clause
		/// through its own Clone, so the copy never shares a list with the source.
		/// </summary>
		public ClauseCollection Clone()
		{
			ClauseCollection newClauseCollection = new ClauseCollection();
			newClauseCollection.ClauseType = ClauseType;
			foreach (var clauses in InnerClauses)
			{ newClauseCollection.InnerClauses.Add(clauses.Clone()); }
			foreach (var clause in InnerClause)
			{ newClauseCollection.InnerClause.Add(clause.Clone()); }
			return newClauseCollection;
		}
		public List<Clause> AllClauses
		{
			get
			{
				// Returns a new list on each call, with direct clauses first and then each nested
				// collection's clauses depth-first; for a1 here and b1 in a nested collection the
				// result is [a1, b1]. The Clause objects themselves are shared.
				List<Clause> allItems = new List<Clause>();
				allItems.AddRange(InnerClause);
				foreach (var clauses in InnerClauses)
				{
					allItems.AddRange(clauses.AllClauses);
				}
				return allItems;
			}
		}
	}
#endregion

#region GroupBy
	/// <summary>
	/// Holds one entity to group on, written as a self-closing element named by the entity's
	/// ToString.
	/// </summary>
	public class GroupBy
	{
		public ClauseEntity Entity;

		public GroupBy(ClauseEntity entity)
		{	this.Entity = entity; }

		public string ToXml()
		{
			return "<groupby entity=\"" + this.Entity.ToString() + "\" />";
		}
	}
#endregion

#region Query
	public class Query
	{
		public enum Output
		{
			Direct,
			Cache,
			Temporary
		}
		/// <summary>
		/// Stays Direct, the first enum value, unless set; Clone copies it but ToXml does not write
		/// it.
		/// </summary>
		public Output OutputType;
		public UniqueStringCollection SelectFields = new UniqueStringCollection();
		public ClauseCollection Clauses = new ClauseCollection();
		public List<OrderBy> OrderBy = new List<OrderBy>();
		public List<GroupBy> GroupBy = new List<GroupBy>();
		public string Comment = "";

		public Query() { }
		/// <summary>
		/// The given lists are stored by reference, not copied; arguments left out keep the lists
		/// from the field initializers.
		/// </summary>
		public Query(ClauseCollection clauses, List<OrderBy> orderItems, List<GroupBy> groupItems)
			: this()
		{
			this.Clauses = clauses;
			this.OrderBy = orderItems;
			this.GroupBy = groupItems;
		}

		public Query(ClauseCollection clauses, List<OrderBy> orderItems)
			: this()
		{
			this.Clauses = clauses;
			this.OrderBy = orderItems;
		}
		public Query(ClauseCollection clauses)
			: this()
		{ this.Clauses = clauses; }

		/// <summary>
		/// Clauses come first, then the ordering and grouping sections, each written even when
		/// empty; SelectFields, Comment and OutputType are left out.
		/// </summary>
		public string ToXml()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("<query>");
			builder.Append(this.Clauses.ToXml());
			builder.Append("<ordering>");

			foreach (OrderBy item in this.OrderBy)
			{
				builder.Append(item.ToXml());
			}

			builder.Append("</ordering>");
			builder.Append("<grouping>");

			foreach (GroupBy item in this.GroupBy)
			{
				builder.Append(item.ToXml());
			}

			builder.Append("</grouping>");
			builder.Append("</query>");

			return builder.ToString();
		}

		public Query Clone()
		{
			// Clauses are deep-cloned, while GroupBy and OrderBy get new lists holding the same
			// items; SelectFields is not copied, so the clone keeps the collection from its field
			// initializer.
			Query newQuery = new Query();
			
			newQuery.Clauses = this.Clauses.Clone();
			newQuery.Comment = Comment;
			newQuery.GroupBy = new List<GroupBy>();
			foreach (var item in GroupBy)
			{ newQuery.GroupBy.Add(item); }
			newQuery.OrderBy = new List<OrderBy>();
			foreach (var item in OrderBy)
			{ newQuery.OrderBy.Add(item); }
			newQuery.OutputType = OutputType;
			return newQuery;
		}
	}
#endregion
}
