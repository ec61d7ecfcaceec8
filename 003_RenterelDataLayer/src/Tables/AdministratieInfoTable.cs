/*
 * Abstract layer over AdministratieInfoTableBase; its only member is a protected constructor that
 * passes a Master database to the base.
 */
using MelriNor.Data;
using CommonTypes.Entities;
using CommonTypes.Data;
using CommonTypes.Clauses;
using CommonTypes;
using Renterel.DataLayer;

namespace Renterel.DataLayer.Tables
{
    public abstract class AdministratieInfoTable
        : AdministratieInfoTableBase
    {
        protected AdministratieInfoTable(Master database)
            : base(database)
        { }
    }
}
