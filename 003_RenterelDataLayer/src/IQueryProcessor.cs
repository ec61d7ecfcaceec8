/*
 * Contract for turning Clause entities and Query objects into text applied to a SearchCommand.
 */
using System;
using CommonTypes.Clauses;

namespace Renterel.DataLayer
{
	public interface IQueryProcessor
	{
		String ProcessClauseEntity(Clause clause, SearchCommand batchCmd);
		void Init(SearchCommand batchCmd);
		void ProcessQuery(SearchCommand batchCmd, Query query);
	}
}
