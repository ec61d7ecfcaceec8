/*
 * Concrete rapport query processor; all column mappings come from RapportQueryProcessorSQLBase.
 */
namespace Renterel.DataLayer.Tables.SQL
{
    internal class RapportQueryProcessorSQL : RapportQueryProcessorSQLBase {}
}
