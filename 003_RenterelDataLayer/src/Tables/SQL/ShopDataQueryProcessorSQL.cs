/*
 * Concrete ShopData query processor that adds nothing: clause, sort and grouping handling all come
 * from its base.
 */
using MelriNor.Data;
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables.SQL
{
    #region ShopDataQueryProcessorSQL
    class ShopDataQueryProcessorSQL : ShopDataQueryProcessorSQLBase
    {
    }
    #endregion
}
