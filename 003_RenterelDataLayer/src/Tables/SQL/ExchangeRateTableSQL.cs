/*
 * Concrete ExchangeRate table that passes its Administratie database to the base.
 */
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables.SQL
{
    public class ExchangeRateTableSQL : ExchangeRateTableSQLBase
    {
        public ExchangeRateTableSQL(Administratie database) : base(database) { }
    }
}
