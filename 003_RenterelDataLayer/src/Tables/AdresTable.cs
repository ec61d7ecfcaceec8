/*
 * Abstract layer over AdresTableBase; it only forwards an Administratie database to the base
 * constructor.
 */
using MelriNor.Data;
using CommonTypes.Entities;
using CommonTypes.Data;
using CommonTypes.Clauses;
using CommonTypes;
using Renterel.DataLayer;

namespace Renterel.DataLayer.Tables
{
    public abstract class AdresTable
        : AdresTableBase
    {
        protected AdresTable(Administratie database) : base(database)
        { }
    }
}
