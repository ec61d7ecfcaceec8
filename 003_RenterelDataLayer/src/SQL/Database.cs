/*
 * SQL Server variant of Database. Its factory overrides hand out the SQL-specific DataAccess and
 * SearchCommand. CreateIndex runs the statement that CreateIndexSQL builds, and that statement
 * first checks sys.indexes, so an index that already exists is left alone.
 */
using System;
using CommonTypes.Log;
using System.Data.Common;
using System.Data.SqlClient;

namespace Renterel.DataLayer.SQL
{
    public class Database : Renterel.DataLayer.Database
    {
        public Database(string connectionString, ILog log, int commandTimeout)
            : base(connectionString, log, commandTimeout)
        {
        }

        internal override Renterel.DataLayer.DataAccess GetDataAccess(string connectionString, ILog log, int commandTimeout)
        {
            return new DataAccess(connectionString, log, commandTimeout);
        }

        internal override Renterel.DataLayer.SearchCommand GetSearchCommand(string tableName, Mode mode, Renterel.DataLayer.Database database)
        {
            return new SearchCommand(tableName, mode, database);
        }

        /// <summary>
        /// Creates an index to allow faster searching on a column
        /// </summary>
        /// <param name="tableName">Name of the table</param>
        /// <param name="fieldName">Name of the column</param>
        public override void CreateIndex(string tableName, string fieldName)
        {
            // Any SqlException from the statement is caught and dropped, so a failed index
            // creation does not reach the caller; other exception types still propagate.
            try
            {
                ExecuteNonQuerySql(CreateIndexSQL(tableName, fieldName));
            }
            catch (SqlException)
            {
            }
        }

        public string CreateIndexSQL(string tableName, string fieldName)
        {
            // Table and field names are trimmed and bracketed, and the index is named IX_ plus
            // table plus _ plus field. For example, ' Orders ' and 'Date' give IX_Orders_Date on
            // [Orders] ([Date] ASC), and a repeated call finds that name and does nothing.
            return "IF NOT EXISTS (SELECT * FROM sys.indexes WHERE object_id = OBJECT_ID('[" + tableName.Trim() +
                "]') AND name = 'IX_" + tableName.Trim() + "_" + fieldName.Trim() + "')"
                          + "CREATE NONCLUSTERED INDEX [IX_" + tableName.Trim() + "_" + fieldName.Trim() +
                          "] ON [" + tableName.Trim() + "] ([" + fieldName.Trim() + "] ASC)"
                          + "WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, SORT_IN_TEMPDB = OFF, IGNORE_DUP_KEY = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]";
        }
    }
}
