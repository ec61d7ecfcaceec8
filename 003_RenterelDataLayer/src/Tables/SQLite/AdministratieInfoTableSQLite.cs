/*
 * Concrete administratieinfo table for SQLite that only passes the Master database on to
 * AdministratieInfoTableSQLiteBase, where all queries and commands live.
 */
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using CommonTypes.Data;

using System.Data.SQLite;

using Renterel.DataLayer;
using Renterel.DataLayer.Tables;
using Renterel.DataLayer.Tables.SQLite;

namespace Renterel.DataLayer.Tables.SQLite
{
    public class AdministratieInfoTableSQLite : AdministratieInfoTableSQLiteBase
    {
        public AdministratieInfoTableSQLite(Master database)
            : base(database)
        {
        }
    }
}
