/*
 * Concrete AdministratieInfo query processor; every column mapping is inherited from its SQL base
 * class.
 */
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables.SQL
{
    internal class AdministratieInfoQueryProcessorSQL : AdministratieInfoQueryProcessorSQLBase
    {
    }
}
