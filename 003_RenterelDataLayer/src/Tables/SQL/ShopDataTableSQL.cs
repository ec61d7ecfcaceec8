/*
 * Concrete SQL table for ShopData; it differs from its base only in how flag-deletion is done.
 */
using System.Data.Odbc;
using System.Data.Sql;
using System.Data.SqlClient;

using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQL
{
	#region ShopDataTableSQL
	public class ShopDataTableSQL : ShopDataTableSQLBase
	{
		#region CTOR
		/// <summary>
		/// Initializes a new instance of a ShopDataTableSQL.
		/// </summary>
		public ShopDataTableSQL(Administratie database)
			: base(database)
		{
		}
		#endregion

		#region FlagDeleteCommand
		internal override string FlagDeleteCommand(IntCollection ids)
		{
			// Flag-deleting returns the plain DELETE text, so rows are removed outright rather
			// than marked Deleted=1.
			return DeleteCommand(ids);
		}
		#endregion
	}
	#endregion
}
