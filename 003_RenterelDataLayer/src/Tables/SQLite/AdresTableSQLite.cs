/*
 * Removes address rows that no longer serve their kind. For the branch or invoice type it deletes
 * that type's rows nobody points to, and for any type it also deletes rows whose type is null, all
 * in one batch.
 */
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor.Data;
using System.Data.SQLite;
using System.Text;

namespace Renterel.DataLayer.Tables.SQLite
{
	public class AdresTableSQLite : AdresTableSQLiteBase
	{
		public override void ClearType(int type)
		{
			StringBuilder sql = new StringBuilder();
			switch ((AdresType)type)
			{
				case AdresType.Vestiging:
					// Kept while any customer or supplier row uses the address as branch, invoice
					// or shipping address.
					sql.Append("DELETE FROM [adres] WHERE [id] NOT IN (SELECT [adresvestigingid] FROM [debcred]) AND [id] NOT IN (select [adresfactuurid] FROM [debcred]) AND [id] NOT IN (select [adresverzendid] FROM [debcred]) AND [type]=" + type.ToString() + ";\r\n");
					break;
				case AdresType.Factuur:
					sql.Append("DELETE FROM [adres] WHERE [type]=" + type.ToString() + " AND [id] NOT IN (SELECT [adresid] FROM [factuur]);\r\n");
					break;
			}
			sql.Append("DELETE FROM [adres] WHERE [type] is null;\r\n");
			if (sql.Length > 0) Database.ExecuteNonQuerySql(sql.ToString());
		}

		public AdresTableSQLite(Administratie database) : base(database) { }
	}
}
