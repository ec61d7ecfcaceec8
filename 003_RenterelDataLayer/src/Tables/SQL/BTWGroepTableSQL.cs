/*
 * Concrete btwgroep table bound to an Administratie database; all SQL behaviour comes from
 * BTWGroepTableSQLBase.
 */
using CommonTypes.Entities;
using MelriNor.Data;
using CommonTypes.Clauses;
using StringCollection = MelriNor.Data.StringCollection;

namespace Renterel.DataLayer.Tables.SQL
{
    public class BTWGroepTableSQL : BTWGroepTableSQLBase
    {
        public BTWGroepTableSQL(Administratie database) : base(database)
        {
        }
    }
}
