using System;
using System.Data.SQLite;
using System.Data.Common;
using CommonTypes.Log;

namespace Renterel.DataLayer.SQLite
{
	public class DataAccess: Renterel.DataLayer.DataAccess
	{
		internal DataAccess(string connectionString, CommonTypes.Log.ILog log, int timeout):
			base(connectionString, log, timeout)
		{
		}

		#region " Database Specific Members "
		protected override DbCommand GetDbCommand(string sql, DbConnection conn)
		{
			// The explicit cast throws InvalidCastException unless conn is a SQLiteConnection,
			// such as one made by GetConnection.
			return new SQLiteCommand(sql, (SQLiteConnection)conn);
		}

		protected override DbCommand GetDbCommand(string sql, DbConnection conn, DbTransaction transaction)
		{
			return new SQLiteCommand(sql, (SQLiteConnection)conn, (SQLiteTransaction)transaction);
		}

		public override DbParameter CreateParameter(string parameterName, object value)
		{
			return new SQLiteParameter(parameterName, value);
		}

		protected override DbDataAdapter GetDataAdapter() 
		{
			return new SQLiteDataAdapter();
		}

		protected override DbConnection GetConnection(string connectionString)
		{
			return new SQLiteConnection(connectionString);
		}

		protected override void InitializeConnection() 
		{
			base.InitializeConnection();
			// Execute pragma commands to increase performance
			SQLiteCommand pragmaCmd = new SQLiteCommand("pragma temp_store = 2; pragma journal_mode = off; pragma synchronous = 1; pragma automatic_index=true; pragma page_size = 8192;", (SQLiteConnection)_connection);
			pragmaCmd.ExecuteNonQuery();
		}

		protected override void HandleException(Exception ex, string sqlCmd)
		{
			// Both branches rethrow. Only a SQLiteException is logged: its message, plus the inner
			// message when there is one, followed by the SQL text.
			if(ex is SQLiteException)
			{
				if(ex.InnerException != null)
				{
					WriteLog(ex.Message + ", inner: " + ex.InnerException.Message);
					WriteLog("SQL CMD: " + sqlCmd);
				}
				else
				{
					WriteLog(ex.Message);
					WriteLog("SQL CMD: " + sqlCmd);
				}

				throw(ex);
			}
			else
			{
				throw(ex);
			}

		}

		protected override DbTransaction BeginTransaction()
		{
			return ((SQLiteConnection)_connection).BeginTransaction();
		}

		/// <summary>
		/// Runs sql on the current connection with no transaction or parameters and no try/catch,
		/// so errors reach the caller without going through HandleException.
		/// </summary>
		public override void	 ExecRaw(string sql)
		{
			SQLiteCommand cmd = new SQLiteCommand(sql, (SQLiteConnection)_connection);
			cmd.ExecuteNonQuery();
		}

		#endregion

	}
}
