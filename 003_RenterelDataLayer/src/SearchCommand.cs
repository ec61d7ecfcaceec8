/*
 * Holds one query being built: table, mode, count, cache key, collections for joins, group, select
 * and order fields, WHERE text and lists of statements to run before and after. QueryProcessor
 * fills these public fields, and a subclass turns them into SQL in GenerateDirect, which
 * GenerateSql exposes to callers. All fields stay open to change until the SQL is generated.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CommonTypes.Clauses;
using CommonTypes.Data;
using CommonTypes.Exceptions;

using MelriNor.Data;


namespace Renterel.DataLayer
{
    public abstract class SearchCommand
    {
        public Mode Mode;
        public int Count;
        public string TableName;
        public string CacheKey;
        public UniqueStringCollection Joins = new UniqueStringCollection();
        public UniqueStringCollection GroupFields = new UniqueStringCollection();
        public UniqueStringCollection SelectFields = new UniqueStringCollection();
        public UniqueStringCollection OrderFields = new UniqueStringCollection();
        public Database database;
        public StringBuilder WhereClause = new StringBuilder();
        public List<String> PreProcess = new List<string>();
        public List<String> PostProcess = new List<string>();
        protected abstract string GenerateDirect();
        protected SearchCommand(string tableName, Mode commandMode, Database database)
        {
            TableName = tableName;
            this.Mode = commandMode;
            this.database = database;
        }
        /// <summary>
        /// Only delegates, so the SQL reflects whatever the fields hold at the moment of the call.
        /// </summary>
        public string GenerateSql()
        {
            return GenerateDirect();
        }
    }
}
