/*
 * Concrete, empty ExchangeRate query processor that takes all its mapping from its base class.
 */
using MelriNor.Data;
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables.SQL
{
    internal class ExchangeRateQueryProcessorSQL : ExchangeRateQueryProcessorSQLBase
    {
    }
}
