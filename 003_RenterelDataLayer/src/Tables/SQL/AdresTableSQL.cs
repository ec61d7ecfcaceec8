using System.Text;
using CommonTypes;
using CommonTypes.Entities;
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQL
{
    public class AdresTableSQL : AdresTableSQLBase
    {
        /// <summary>
        /// Deletes addresses of one type that nothing still refers to; other type values only get
        /// the null-type cleanup.
        /// </summary>
        public override void ClearType(int type)
        {
            StringBuilder sb = new StringBuilder();

            switch (type)
            {    // don't delete any connected debcred
                // An address still used as a location, invoice or shipping address of any debcred
                // row is kept.
                case 0:
                    sb.Append("DELETE FROM [adres] WHERE [id] NOT IN " +
                              "(SELECT [adresvestigingid] FROM [debcred])" +
                              " AND [id] NOT IN (select [adresfactuurid] FROM [debcred])" +
                              " AND [id] NOT IN (select [adresverzendid] FROM [debcred])" +
                              " AND [type]=" + type.ToString() + ";\r\n");
                    break;
                // Type 1 addresses referenced by an invoice are kept.
                case 1:     // don't delete any adres connected to an factuur
                    sb.Append("DELETE FROM [adres] WHERE [type]=" + type.ToString() + " AND [id] NOT IN (SELECT [adresid] FROM [factuur]);\r\n");
                    break;
            }

            // blind delete all [adres] with null [type] -> this is a job that wasn't correctly done in the past(bug #559 15/04/08)
            sb.Append("DELETE FROM [adres] WHERE [type] is null;\r\n");

            // Always true, because the null-type delete is appended whatever the type.
            if (sb.Length > 0)
            {
                Database.ExecuteNonQuerySql(sb.ToString());
            }
        }

        public AdresTableSQL(Administratie database)
            : base(database)
        {
        }
    }
}
