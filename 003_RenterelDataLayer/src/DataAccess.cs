using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Renterel.DataLayer
{
	/// <summary>
	/// Abstract base class for talking with database objects.
	/// </summary>
	public abstract class DataAccess : IDisposable
	{
		#region Attributes
		/// <summary>
		/// The connection string is kept so that OpenConnection can build a new connection when the
		/// current one has an empty connection string.
		/// </summary>
		protected string _connectionString;
		/// <summary>
		/// Database connection object
		/// </summary>
		protected DbConnection _connection;
		protected CommonTypes.Interfaces.IFeedback _feedback;

		protected MelriNor.Log.Log _log;

		/// <summary>
		/// This timeout is applied to every command this class runs. ADO.NET reads it as seconds.
		/// </summary>
		protected int CommandTimeout;

		protected int counter;
		#endregion Attributes

		#region Constructor & Destructor
		/// <summary>
		/// Database object constructor.
		/// </summary>
		/// <param name="connectionString">Database connection string.</param>
		
		protected string MutexKey = "";
		internal DataAccess(string connectionString, CommonTypes.Log.ILog log, int commandTimeout)
		{
			// A fresh Guid makes the mutex name unique to this instance. The Execute methods
			// therefore serialize calls on this object across threads, but never block another
			// DataAccess.
			MutexKey = "Renterel4Transaction" + Guid.NewGuid().ToString();
			_connectionString = connectionString;
			// GetConnection is abstract and is called from the base constructor, so an override
			// must not depend on fields that a subclass sets in its own constructor.
			_connection = GetConnection(_connectionString);
			CommandTimeout = commandTimeout;
			// Init log
			if (log != null)
			{
				// Only the SQL log of the given log is kept. With a null log, WriteLog does
				// nothing.
				_log = log.SqlLog;
			}
		}

		/// <summary>
		/// Database object destructor.
		/// </summary>
		~DataAccess()
		{
			// The finalizer passes false, so the connection is disposed only through an explicit
			// Dispose.
			Dispose(false);
		}
		#endregion

		#region Private helpers
		/// <summary>
		/// Open a connection.
		/// </summary>
		public virtual void OpenConnection()
		{
			// Every call counts, even when the connection is already open. Each call must be
			// matched by exactly one CloseConnection.
			_connectionRefCount++;
			if( _connection.State == ConnectionState.Closed )
			{
				// A connection with an empty connection string is replaced, before opening, by a
				// new one built from the stored string.
				if(_connection.ConnectionString == null || _connection.ConnectionString.Length == 0 )
					_connection = GetConnection(_connectionString);
				// Open connection
				_connection.Open();
				// This runs only when the connection is actually opened, not on nested calls, so
				// per-connection setup happens once per open.
				InitializeConnection();
			}
		}

		protected virtual void InitializeConnection()
		{
		}

		public DbConnection Connection
		{
			get { return _connection; }
		}

		/// <summary>
		/// Close a connection.
		/// </summary>
		public void CloseConnection()
		{
			_connectionRefCount--;
			// The connection stays open while any caller still holds it and closes when the last
			// one releases it.
			if(_connectionRefCount<=0)
			{
				if( _connection.State == ConnectionState.Open )
					_connection.Close();
			}
		}

		protected int _connectionRefCount = 0;
		
		/// <summary>
		/// Execute one of the "execute with results" queries.
		/// </summary>
		/// <param name="sqlCmd">The sql query.</param>
		/// <returns>The result of the query.</returns>
		internal DataSet ExecuteSql(string sqlCmd, List<DbParameter> parameters, CommonTypes.Data.DLStats stats)
		{
			if (parameters == null)
				parameters = new List<DbParameter>();

			DataSet result = new DataSet();
			// Culture fix
			result.Locale = System.Globalization.CultureInfo.InvariantCulture;

			DateTime start = DateTime.UtcNow;
			DbCommand dbCommand = null;
			DbDataAdapter dbDataAdapter = null;
			DbTransaction transaction = null;
			System.Threading.Mutex mut = new System.Threading.Mutex(false,MutexKey);

			// Waits for the instance mutex, so calls on this object run one at a time.
			if (mut.WaitOne())
			{
				// autoCommit = true to be sure that the command is executed
				try
				{
					int autoCommit = 1;
					// OpenConnection raises the count before it can throw, so the CloseConnection
					// in finally always balances it once the mutex is held.
					this.OpenConnection();
					// Each call runs in its own transaction, committed right after the command, so
					// nothing stays uncommitted between calls.
					transaction = BeginTransaction();
					dbCommand =  GetDbCommand(sqlCmd,_connection,transaction);
					dbCommand.Parameters.AddRange( parameters.ToArray() );
					dbCommand.CommandType = CommandType.Text;
					dbCommand.CommandTimeout = CommandTimeout;
					dbDataAdapter = GetDataAdapter();
					dbDataAdapter.SelectCommand = dbCommand;
					// Fill runs the select command, so that command must be enlisted in the
					// transaction begun above.
					dbDataAdapter.SelectCommand.Transaction = transaction;
					// Fill returns the number of rows added or refreshed in the DataSet, so
					// Affected here counts returned rows, not changed rows.
					int affected = dbDataAdapter.Fill(result);
					if (stats != null)
						stats.Affected = affected;
					if (autoCommit != 0)
						transaction.Commit();
					dbCommand.Parameters.Clear();
				}
				catch (Exception ex)
				{
					// The transaction is null when BeginTransaction itself failed, and then there
					// is nothing to roll back.
					if (transaction != null)
						transaction.Rollback();
					// If HandleException returns instead of throwing, the caller gets whatever
					// result holds: an empty or partly filled DataSet.
					HandleException(ex, sqlCmd);
				}
				finally
				{
					if (transaction != null)
						transaction.Dispose();
					if (dbDataAdapter != null)
						dbDataAdapter.Dispose();
					if (dbCommand != null)
						dbCommand.Dispose();
					this.CloseConnection();
					DateTime end = DateTime.UtcNow;
					if (stats != null)
						stats.Duration = end - start;
					// The mutex is released in finally so that a failing command does not leave it
					// held and make every later call wait out its timeout.
					mut.ReleaseMutex();
				}
			}

			return result;
		}

		/// <summary>
		/// Execute one of the "execute with results" queries.
		/// </summary>
		/// <param name="spName">The sql query.</param>
		/// <returns>The result of the query.</returns>
		internal DataSet ExecuteSP(string spName, List<DbParameter> parameters, CommonTypes.Data.DLStats stats)
		{
			DataSet result = new DataSet();
			// Culture fix
			result.Locale = System.Globalization.CultureInfo.InvariantCulture;

			DateTime start = DateTime.UtcNow;
			if (parameters == null)
				parameters = new List<DbParameter>();
			DbCommand dbCommand = null;
			DbDataAdapter dbDataAdapter = null;
			DbTransaction transaction = null;
			System.Threading.Mutex mut = new System.Threading.Mutex(false,MutexKey);

			if (mut.WaitOne())
			{
				// autoCommit = true to be sure that the command is executed
				try
				{
					int autoCommit = 1;
					this.OpenConnection();
					transaction = BeginTransaction();
					dbCommand = GetDbCommand(spName, _connection,transaction);
					dbCommand.Parameters.AddRange(parameters.ToArray());
					dbCommand.CommandType = CommandType.StoredProcedure;
					dbCommand.CommandTimeout = CommandTimeout;
					dbDataAdapter = GetDataAdapter();
					dbDataAdapter.SelectCommand = dbCommand;
					dbDataAdapter.SelectCommand.Transaction = transaction;
					int affected = dbDataAdapter.Fill(result);
					if (stats != null)
						stats.Affected = affected;
					if (autoCommit != 0)
						transaction.Commit();
					dbCommand.Parameters.Clear();
				}
				catch (Exception ex)
				{
					if (transaction != null) transaction.Rollback();
					HandleException(ex, spName);
				}
				finally
				{
					if (transaction != null) transaction.Dispose();
					if (dbDataAdapter != null) dbDataAdapter.Dispose();
					if (dbCommand != null) dbCommand.Dispose();
					this.CloseConnection();
					DateTime end = DateTime.UtcNow;
					if (stats != null)
						stats.Duration = end - start;
					mut.ReleaseMutex();
				}
			}

			return result;
		}

		/// <summary>
		/// Execute one of the "execute with results" queries.
		/// </summary>
		/// <param name="spName">The sql query.</param>
		/// <returns>The result of the query.</returns>
		internal object ExecuteScalarSP(string spName, List<DbParameter> parameters, CommonTypes.Data.DLStats stats)
		{
			object result = null;

			DateTime start = DateTime.UtcNow;
			if (parameters == null)
				parameters = new List<DbParameter>();
			DbCommand dbCommand = null;
			DbTransaction transaction = null;
			System.Threading.Mutex mut = new System.Threading.Mutex(false,MutexKey);
			if (mut.WaitOne())
			{
				// autoCommit = true to be sure that the command is executed
				try
				{
					int autoCommit = 1;
					this.OpenConnection();
					transaction = BeginTransaction();
					dbCommand = GetDbCommand(spName, _connection,transaction);
					dbCommand.Parameters.AddRange(parameters.ToArray());
					dbCommand.CommandType = CommandType.StoredProcedure;
					dbCommand.CommandTimeout = CommandTimeout;
					// ExecuteScalar gives the first column of the first row, or null when there is
					// no row.
					result = dbCommand.ExecuteScalar();
					int affected = 0;
					// Only a boxed int is counted. A scalar of 5 gives Affected 5, while a long,
					// decimal, string or null gives 0.
					if (result is int)
						affected = (int)result;
					if (stats != null)
						stats.Affected = affected;
					if (autoCommit != 0)
						transaction.Commit();
					dbCommand.Parameters.Clear();
				}
				catch (Exception ex)
				{
					if (transaction != null)
						transaction.Rollback();
					HandleException(ex, spName);
				}
				finally
				{
					if (transaction != null)
						transaction.Dispose();
					if (dbCommand != null)
						dbCommand.Dispose();
					this.CloseConnection();
					DateTime end = DateTime.UtcNow;
					if (stats != null)
						stats.Duration = end - start;
					mut.ReleaseMutex();
				}
			}

			return result;
		}

		/// <summary>
		/// Execute one of the "execute with results" queries.
		/// </summary>
		/// <param name="sql">The sql query.</param>
		/// <returns>The result of the query.</returns>
		internal object ExecuteScalarSql(string sql, List<DbParameter> parameters, CommonTypes.Data.DLStats stats)
		{
			object result = null;

			DateTime start = DateTime.UtcNow;
			if (parameters == null)
				parameters = new List<DbParameter>();
			DbCommand dbCommand = null;
			DbTransaction transaction = null;
			System.Threading.Mutex mut = new System.Threading.Mutex(false,MutexKey);

			if (mut.WaitOne())
			{
				// autoCommit = true to be sure that the command is executed
				try
				{
					int autoCommit = 1;
					this.OpenConnection();
					transaction = BeginTransaction();
					dbCommand = GetDbCommand(sql, _connection,transaction);
					dbCommand.Parameters.AddRange(parameters.ToArray());
					dbCommand.CommandType = CommandType.Text;
					dbCommand.CommandTimeout = CommandTimeout;
					result = dbCommand.ExecuteScalar();
					int affected  = 0;
					if ( result != null )
					{
						if (result is int)
							affected = Convert.ToInt32(result);
						else
							affected  = 0;
					}
					if (stats != null)
						stats.Affected = affected;
					if (autoCommit != 0)
						transaction.Commit();
					dbCommand.Parameters.Clear();
					dbCommand.Dispose();
				}
				catch (Exception ex)
				{
					if (transaction != null)
						transaction.Rollback();
					HandleException(ex, sql);
				}
				finally
				{
					if (transaction != null)
						transaction.Dispose();
					if (dbCommand != null)
						dbCommand.Dispose();
					this.CloseConnection();
					DateTime end = DateTime.UtcNow;
					if (stats != null)
						stats.Duration = end - start;
					mut.ReleaseMutex();
				}
			}

			return result;
		}

		/// <summary>
		/// Execute one of the "execute with results" queries.
		/// </summary>
		/// <param name="sql">The sql query.</param>
		/// <returns>The result of the query.</returns>
		internal int ExecuteNonQuerySql(string sql, List<DbParameter> parameters, CommonTypes.Data.DLStats stats)
		{
			int result = 0;

			DateTime start = DateTime.UtcNow;
			if (parameters == null)
				parameters = new List<DbParameter>();
			DbCommand dbCommand = null;
			DbTransaction transaction = null;
			System.Threading.Mutex mut = new System.Threading.Mutex(false,MutexKey);

			if (mut.WaitOne())
			{
				// autoCommit = true to be sure that the command is executed
				try
				{

					int autoCommit = 1;
					this.OpenConnection();
					transaction = BeginTransaction();
					dbCommand = GetDbCommand(sql, _connection,transaction);
					dbCommand.Parameters.AddRange(parameters.ToArray());
					dbCommand.CommandType = CommandType.Text;
					dbCommand.CommandTimeout = CommandTimeout;
					// ExecuteNonQuery returns the number of rows changed by the statement.
					result = dbCommand.ExecuteNonQuery();
					if (stats != null)
						stats.Affected = result;
					if (autoCommit != 0)
						transaction.Commit();
					dbCommand.Parameters.Clear();
					dbCommand.Dispose();

				}
				catch (Exception ex)
				{
					if (transaction != null) transaction.Rollback();
					// If HandleException returns, a failed command reports 0 rows to the caller.
					result = 0;
					HandleException(ex, sql);
				}
				finally
				{
					if (transaction != null)
						transaction.Dispose();
					if (dbCommand != null)
						dbCommand.Dispose();
					this.CloseConnection();
					DateTime end = DateTime.UtcNow;
					if (stats != null)
						stats.Duration = end - start;
					mut.ReleaseMutex();
				}
			}

			return result;
		}

		/// <summary>
		/// Execute one of the "execute with results" queries.
		/// </summary>
		/// <param name="spName">The sql query.</param>
		/// <returns>The result of the query.</returns>
		internal int ExecuteNonQuerySP(string spName, List<DbParameter> parameters, CommonTypes.Data.DLStats stats)
		{
			int result = 0;

			DateTime start = DateTime.UtcNow;
			if (parameters == null)
				parameters = new List<DbParameter>();
			DbCommand dbCommand = null;
			DbTransaction transaction = null;
			System.Threading.Mutex mut = new System.Threading.Mutex(false,MutexKey);

			if (mut.WaitOne())
			{
				// autoCommit = true to be sure that the command is executed
				try
				{
					int autoCommit = 1;
					this.OpenConnection();
					transaction = this.BeginTransaction();
					dbCommand = GetDbCommand(spName, _connection, transaction);
					dbCommand.Parameters.AddRange(parameters.ToArray());
					dbCommand.CommandType = CommandType.StoredProcedure;
					dbCommand.CommandTimeout = CommandTimeout;
					result = dbCommand.ExecuteNonQuery();
					if (stats != null)
						stats.Affected = result;
					if (autoCommit != 0)
						transaction.Commit();
					dbCommand.Parameters.Clear();
					dbCommand.Dispose();
				}
				catch (Exception ex)
				{
					if (transaction != null) transaction.Rollback();
					HandleException(ex, spName);
				}
				finally
				{
					if (transaction != null) transaction.Dispose();
					if (dbCommand != null) dbCommand.Dispose();
					this.CloseConnection();
					DateTime end = DateTime.UtcNow;
					if (stats != null)
						stats.Duration = end - start;
					mut.ReleaseMutex();
				}
			}

			return result;
		}

		/// <summary>
		/// These are implemented by each provider subclass. The Execute methods use only the
		/// GetDbCommand overload that takes a transaction.
		/// </summary>
		protected abstract DbCommand GetDbCommand(string sql, DbConnection conn);
		protected abstract DbCommand GetDbCommand(string sql, DbConnection conn, DbTransaction transaction);
		public abstract DbParameter CreateParameter(string parameterName, object value);
		protected abstract DbDataAdapter GetDataAdapter();
		protected abstract DbConnection GetConnection(string connectionString);
		protected abstract void HandleException(Exception ex, string sqlCmd);
		/// <summary>
		/// In the shown code this is always called after OpenConnection, so the connection is open
		/// when the transaction starts.
		/// </summary>
		protected abstract DbTransaction BeginTransaction();
		public abstract void ExecRaw(string sql);

		#endregion Private helpers

		#region Public members

		/// <summary>
		/// Dispose all resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Helper method called from dispose.
		/// </summary>
		/// <param name="disposing">True when called from Dispose, false when called from the finalizer.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Exit if we are only disposing managed resources when our
			// finalizer still has to take care of unmanaged resources
			if (disposing)
				if (_connection != null) _connection.Dispose();
		}
		#endregion Public members
		internal void SetFeedbackHandler(CommonTypes.Interfaces.IFeedback feedback)
		{
			_feedback = feedback;
		}

		/// <summary>
		/// Writes nothing when no log was given.
		/// </summary>
		protected void WriteLog(string line)
		{
			// Log it
			if (_log != null)
				_log.Write(line);
		}
		protected void WriteLog(string line, int debugLevel)
		{
			if (_log != null)
				_log.Write(line, debugLevel);
		}
	}
}
