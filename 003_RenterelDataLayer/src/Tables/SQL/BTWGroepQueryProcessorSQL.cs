/*
 * Concrete btwgroep query processor; every column mapping comes from its base class.
 */
using CommonTypes.Clauses;
using MelriNor.Data;
using StringCollection = MelriNor.Data.StringCollection;

namespace Renterel.DataLayer.Tables.SQL
{
    internal class BTWGroepQueryProcessorSQL : BTWGroepQueryProcessorSQLBase
    {
        
    }
}
