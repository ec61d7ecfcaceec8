/*
 * Criteria table for SQL. Flag deletes become hard deletes, and MaxRank reports the highest Rank
 * stored.
 */
using System;
using MelriNor.Data;
using CommonTypes;
using CommonTypes.Entities;

namespace Renterel.DataLayer.Tables.SQL
{
	public class CriteriaTableSQL : CriteriaTableSQLBase
	{
        internal override string FlagDeleteCommand(IntCollection ids)
        {
            return this.DeleteCommand(ids);
        }

        public override int MaxRank()
        {
            int result = 0;

            object value = Database.ExecuteScalarSql("SELECT MAX(Rank) FROM Criteria");

            // MAX over an empty table returns NULL, which arrives as DBNull, so an empty table
            // yields 0. A null result also yields 0.
            if (value != null && value != DBNull.Value)
            {
                result = System.Convert.ToInt32(value);
            }

            return result;
        }
        
        public CriteriaTableSQL(Administratie database)
            : base(database)
        {
        }
	}
}
