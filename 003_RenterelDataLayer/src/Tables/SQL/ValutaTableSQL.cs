/*
 * Concrete SQL table for Valuta that only adds a constructor passing the Administratie database to
 * ValutaTableSQLBase.
 */
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using CommonTypes.Interfaces;
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQL {
    public class ValutaTableSQL : ValutaTableSQLBase {
        public ValutaTableSQL(Administratie database)
            : base(database)
        {
        }
    }
}
