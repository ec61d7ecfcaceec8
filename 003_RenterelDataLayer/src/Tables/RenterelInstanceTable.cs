/*
 * Maintains the RenterelInstance registry. It deletes instances by guid, or those whose last poll
 * is over a day old, and reports how many active listeners there are. Values are escaped before
 * they are concatenated into the SQL.
 */
using System;
using MelriNor;
using MelriNor.Data;
using CommonTypes;
using System.Data.SqlClient;
using CommonTypes.Entities;
using Renterel.DataLayer;
using CommonTypes.Clauses;
using System.Data.Common;
using System.Globalization;
using DateTime = System.DateTime;

namespace Renterel.DataLayer.Tables
{
	public abstract class RenterelInstanceTable : RenterelInstanceTableBase
	{
		protected RenterelInstanceTable(Administratie database)
			: base(database)
		{
		}

		public void Delete(string guid)
		{
			Database.ExecuteNonQuerySql(
				"DELETE FROM [RenterelInstance] WHERE [guid]=" + Renterel.DataLayer.Database.EscapeString(guid));
		}

		public void DeleteExpired()
		{
			// Any instance whose lastpoll is before the current UTC time minus 24 hours counts as
			// expired.
			DateTime expired = DateTime.UtcNow.AddDays(-1);

			Database.ExecuteNonQuerySql(
				"DELETE FROM [RenterelInstance] WHERE [lastpoll]<" + Renterel.DataLayer.Database.EscapeString(expired.ToXmlDate()));

		}

		/// <summary>
		/// Geeft het aantal actieve listeners (nonVirtual)
		/// </summary>
		/// <returns></returns>
		public int GetListenerCount()
		{
			// Counts the rows of arproinstance, not of RenterelInstance.
			object numberOfActiveListeners = Database.ExecuteScalarSql("select count([guid]) from [arproinstance]");
			if (numberOfActiveListeners != null)
				return Convert.ToInt32(numberOfActiveListeners, CultureInfo.InvariantCulture);
			// If the query returns null, the method reports one listener rather than zero.
			return 1;
		}
    }
}
