/*
 * Wraps one DataAccess object, which the subclass supplies through GetDataAccess in the
 * constructor. Every Execute overload forwards to it, passing null for any parameter list or stats
 * it omits. Connection opening, closing and disposal are also passed through to that object.
 * Static helpers build SQL literal text by quoting values and doubling single quotes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;


using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;

namespace Renterel.DataLayer
{
	public abstract class Database : AlteNor, IDisposable
	{
		#region Attributes

		// The database access object
		internal DataAccess DataAccess;

		protected string _sessionId;

		internal abstract SearchCommand GetSearchCommand(string tableName, Mode mode, Database Database);
		
		/// <summary>
		/// The constructor calls this override before the subclass constructor body runs, so an
		/// override cannot rely on fields that the subclass constructor sets.
		/// </summary>
		internal abstract DataAccess GetDataAccess(string connectionString, CommonTypes.Log.ILog log, int commandTimeout);

		public abstract void CreateIndex(string tableName, string fieldName);

		#endregion Attributes

		#region Constructor & Destructor

		/// <summary>
		/// A constructor with a connection string
		/// </summary>
		/// <param name="connectionString">A connection string</param>
		internal Database(string connectionString, CommonTypes.Log.ILog log, int commandTimeout)
		{
			// A null log leaves the inherited logs value as it was; the same log, even when null,
			// is still passed on to GetDataAccess.
			if (log != null)
				logs = log;

			this.DataAccess = this.GetDataAccess(connectionString, log,commandTimeout);
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		~Database()
		{
			Dispose(false);
		}

		#endregion Constructor & Destructor

		#region Public members

		/// <summary>
		/// Stores the handler both here and on the wrapped DataAccess, so that both levels report
		/// to the same handler.
		/// </summary>
		public void SetFeedbackHandler(CommonTypes.Interfaces.IFeedback feedback)
		{
			this.FeedbackHandler = feedback;
			this.DataAccess.SetFeedbackHandler(feedback);
		}

		/// <summary>
		/// The wrapped object counts opens, so each call here needs a matching CloseConnection
		/// before the connection really closes.
		/// </summary>
		public void OpenConnection()
		{
			this.DataAccess.OpenConnection();
		}

		public void CloseConnection()
		{
			this.DataAccess.CloseConnection();
		}
		/// <summary>
		/// Called when you want to dispose from the object
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only an explicit Dispose releases the DataAccess; the finalizer path skips it because
		/// that object may already have been finalized.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// Exit if we are only disposing managed resources when our 
			// finalizer still has to take care of unmanaged resources
			if (disposing)
				if (this.DataAccess != null) this.DataAccess.Dispose();
		}

		/// <summary>
		/// Types are matched exactly with GetType, so a subclass of one of these types falls
		/// through to plain ToString. For example, null gives NULL, "O'Brien" gives 'O''Brien',
		/// true gives 1, and the int 42 gives 42 without quotes.
		/// </summary>
		public static string ValueToSql(object input)
		{
			// Convert value to sql-ready
			if (input == null)
				return "NULL";
			if (input.GetType() == typeof(DateTime))
				return EscapeString(Conversions.ToXmlDate((DateTime)input));
			if (input.GetType() == typeof(Document))
				return EscapeString(((Document)input).InnerXml);
			if (input.GetType() == typeof(IntCollection))
				return EscapeString(input.ToString());
			if (input.GetType() == typeof(string))
				return EscapeString(input.ToString());
			// bool.ToString yields "True" or "False", so the uppercase comparison maps true to 1
			// and false to 0.
			if (input.GetType() == typeof(bool))
				return  ((input.ToString().ToUpperInvariant()=="TRUE") ? "1" : "0");
			else
				return input.ToString();
		}
		 
		public static string EscapeString(string s)
		{
			// Returns an unquoted null, while ValueToSql returns NULL for a null object.
			if (s == null) return "null";
			return "'" + s.Replace("'", "''") + "'"; 
		}

		/// <summary>
		/// Builds a comma-separated list of quoted items, such as a and b giving 'a','b'. A null or
		/// empty collection gives an empty string.
		/// </summary>
		public static string EscapeString(StringCollection sc)
		{
			string result = "";
			if (sc == null) return result;
			for (int i = 0; i < sc.Count; i++)
			{
				if (i > 0)
					result += ",";
				result += EscapeString(sc[i]);
			}
			return result;
		}

		/// <summary>
		/// Unlike EscapeString, this adds no surrounding quotes. A null s throws on the first
		/// Replace.
		/// </summary>
		public static string EscapeStringLike(string s, char escapeCharacter)
		{
			// The escape character must be doubled first, or the escapes added below would be
			// doubled as well. With '\', 50%_a becomes 50\%\_a.
			s = s.Replace(escapeCharacter.ToString(), escapeCharacter.ToString() + escapeCharacter.ToString());
			s = s.Replace("'", "''");
			s = s.Replace("%", escapeCharacter.ToString()+"%");
			s = s.Replace("_", escapeCharacter.ToString()+"_");
			s = s.Replace("[", escapeCharacter.ToString()+"[");
			s = s.Replace("]", escapeCharacter.ToString()+"]");

			return s;
		}

		public DbParameter CreateParameter(string parameterName, object value)
		{
			return	this.DataAccess.CreateParameter(parameterName, value);
		}

		#endregion Public members

		#region Internals
		/// <summary>
		/// This overload and the other short overloads below pass null parameters, which DataAccess
		/// replaces with an empty list, and null stats, which skips timing and row-count reporting.
		/// </summary>
		internal DataSet ExecuteSql(string sqlCmd)
		{
			return this.DataAccess.ExecuteSql(sqlCmd, null, null);
		}

		internal DataSet ExecuteSql(string sqlCmd, CommonTypes.Data.DLStats stats)
		{
			return this.DataAccess.ExecuteSql(sqlCmd, null, stats);
		}

		internal DataSet ExecuteSql(string sqlCmd, List<DbParameter> parameters, CommonTypes.Data.DLStats stats)
		{
			return this.DataAccess.ExecuteSql(sqlCmd, parameters, stats);
		}

		internal DataSet ExecuteSP(string spName)
		{
			return this.DataAccess.ExecuteSP(spName, null, null);
		}

		internal DataSet ExecuteSP(string spName, CommonTypes.Data.DLStats stats)
		{
			return this.DataAccess.ExecuteSP(spName, null, stats);
		}

		internal DataSet ExecuteSP(string spName, List<DbParameter> parameters, CommonTypes.Data.DLStats stats)
		{
			return this.DataAccess.ExecuteSP(spName, parameters, stats);
		}
		internal object ExecuteScalarSP(string spName)
		{
			return this.DataAccess.ExecuteScalarSP(spName, null, null);
		}

		internal object ExecuteScalarSP(string spName, CommonTypes.Data.DLStats stats)
		{
			return this.DataAccess.ExecuteScalarSP(spName, null, stats);
		}

		internal object ExecuteScalarSP(string spName, List<DbParameter> parameters, CommonTypes.Data.DLStats stats)
		{
			return this.DataAccess.ExecuteScalarSP(spName, parameters, stats);
		}

		internal object ExecuteScalarSql(string sql)
		{
			return this.DataAccess.ExecuteScalarSql(sql, null, null);
		}

		internal object ExecuteScalarSql(string sql, CommonTypes.Data.DLStats stats)
		{
			return this.DataAccess.ExecuteScalarSql(sql, null, stats);
		}

		internal object ExecuteScalarSql(string sql, List<DbParameter> parameters, CommonTypes.Data.DLStats stats)
		{
			return this.DataAccess.ExecuteScalarSql(sql, parameters, stats);
		}

		internal int ExecuteNonQuerySql(string sql)
		{
			return this.DataAccess.ExecuteNonQuerySql(sql, null, null);
		}

		internal int ExecuteNonQuerySql(string sql, CommonTypes.Data.DLStats stats)
		{
			return this.DataAccess.ExecuteNonQuerySql(sql, null, stats);
		}

		internal int ExecuteNonQuerySql(string sql, List<DbParameter> parameters)
		{
			return this.DataAccess.ExecuteNonQuerySql(sql, parameters, null);
		}

		internal int ExecuteNonQuerySql(string sql, List<DbParameter> parameters, CommonTypes.Data.DLStats stats)
		{
			return this.DataAccess.ExecuteNonQuerySql(sql, parameters, stats);
		}

		internal int ExecuteNonQuerySP(string spName)
		{
			return this.DataAccess.ExecuteNonQuerySP(spName, null, null);
		}

		internal int ExecuteNonQuerySP(string spName, CommonTypes.Data.DLStats stats)
		{
			return this.DataAccess.ExecuteNonQuerySP(spName, null, stats);
		}

		internal int ExecuteNonQuerySP(string spName, List<DbParameter> parameters)
		{
			return this.DataAccess.ExecuteNonQuerySP(spName, parameters, null);
		}

		internal int ExecuteNonQuerySP(string spName, List<DbParameter> parameters, CommonTypes.Data.DLStats stats)
		{
			return this.DataAccess.ExecuteNonQuerySP(spName, parameters, stats);
		}

		internal void ExecRaw(string sql)
		{
			this.DataAccess.ExecRaw(sql);
		}
		#endregion Internals

	}
}
