/*
 * Concrete SQL table for AdministratieInfo rows; all behaviour comes from
 * AdministratieInfoTableSQLBase.
 */
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables.SQL
{
    public class AdministratieInfoTableSQL : AdministratieInfoTableSQLBase
    {
        public AdministratieInfoTableSQL(Master database) : base(database)
        {
        }
    }
}
