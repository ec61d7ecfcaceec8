/*
 * Abstract layer over BankSettingsTableBase whose single protected constructor hands an
 * Administratie database to the base.
 */
using MelriNor.Data;
using CommonTypes.Entities;
using CommonTypes.Data;
using CommonTypes.Clauses;
using CommonTypes;
using Renterel.DataLayer;

namespace Renterel.DataLayer.Tables
{
    public abstract class BankSettingsTable
        : BankSettingsTableBase
    {
        protected BankSettingsTable(Administratie database)
            : base(database)
        { }
    }
}
