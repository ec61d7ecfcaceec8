/*
 * Instance table for SQL. Its only change from the base is that flag deletes run the hard
 * DeleteCommand, removing rows outright.
 */
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQL
{
    public class RenterelInstanceTableSQL : RenterelInstanceTableSQLBase
    {
        internal override string FlagDeleteCommand(IntCollection ids)
        {
            return this.DeleteCommand(ids);
        }

        public RenterelInstanceTableSQL(Administratie database)
            : base(database)
        {
        }
    }
}
