namespace Renterel.DataLayer.Tables.SQLite
{
    using CommonTypes.Clauses;
    using MelriNor;

    /// <summary>
    /// QueryProcessor to process the criteria in the Query Object.
    /// </summary>
    internal class RenterelInstanceQueryProcessorSQLite : RenterelInstanceQueryProcessorSQLiteBase
    {
    }
}
