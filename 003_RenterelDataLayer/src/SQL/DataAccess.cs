using System;
using System.Data.SqlClient;
using CommonTypes.Log;
using System.Data.Common;

namespace Renterel.DataLayer.SQL
{
    /// <summary>
    /// Represents a complete set of Logical methods that can be used to get access to a particular data source
    /// </summary>
    public class DataAccess : Renterel.DataLayer.DataAccess
    {
        /// <summary>
        /// Standard contructor 
        /// </summary>
        /// <param name="connectionString">String used to connect to database</param>
        /// <param name="log">log context used for error reporting</param>
        /// <param name="timeout">maximum time in seconds that SQL-queries are performed</param>
        internal DataAccess(string connectionString, ILog log, int timeout)
            : base(connectionString, log, timeout)
        {
        }

        public override void OpenConnection()
        {
            base.OpenConnection();
            // SET ANSI_WARNINGS OFF applies to this connection's session, so it must run after the
            // base class has opened the connection and before any query uses it.
            GetDbCommand("SET ANSI_WARNINGS OFF\r\n", _connection).ExecuteNonQuery();
        }

        protected override DbCommand GetDbCommand(string sql, DbConnection conn)
        {
            // The cast requires every connection handed in to be a SqlConnection; any other
            // DbConnection throws InvalidCastException.
            return new SqlCommand(sql, (SqlConnection)conn);
        }

        protected override DbCommand GetDbCommand(string sql, DbConnection conn, DbTransaction transaction)
        {
            // The connection and transaction must both be SqlClient objects, and the transaction
            // must belong to this connection.
            return new SqlCommand(sql, (SqlConnection)conn, (SqlTransaction)transaction);
        }

        public override DbParameter CreateParameter(string parameterName, object value)
        {
            return new SqlParameter(parameterName, value);
        }

        protected override DbDataAdapter GetDataAdapter()
        {
            return new SqlDataAdapter();
        }

        protected override DbConnection GetConnection(string connectionString)
        {
            return new SqlConnection(connectionString);
        }

        /// <summary>
        /// Logs a message with error or warning information
        /// </summary>
        /// <param name="ex">Exception to log</param>
        /// <param name="sqlCmd">Query which caused error</param>
        /// <exception cref="Exception"></exception>
        protected override void HandleException(Exception ex, string sqlCmd)
        {
            // Only SqlException failures are logged, as the message followed by the failing SQL
            // text; every exception is rethrown either way.
            if (ex is SqlException)
            {
                if (ex.InnerException != null)
                {
                    WriteLog(ex.Message + ", inner: " + ex.InnerException.Message);
                    WriteLog("SQL CMD: " + sqlCmd);

                }
                else
                {
                    WriteLog(ex.Message);
                    WriteLog("SQL CMD: " + sqlCmd);
                }
                // "throw ex" restarts the stack trace at this method, so callers see this line as
                // the origin.
                throw ex;
            }
            throw ex;
        }

        protected override DbTransaction BeginTransaction()
        {
            // Assumes OpenConnection has already set _connection; the caller owns the returned
            // transaction and must commit or roll it back.
            return _connection.BeginTransaction();
        }

        public override void ExecRaw(string sql)
        {
        }
    }
}
