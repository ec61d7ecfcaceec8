using MelriNor.Data;
using CommonTypes.Entities;
using CommonTypes.Data;
using CommonTypes.Procedures;
using CommonTypes.Clauses;
using CommonTypes;
using Renterel.DataLayer;
using System.Security.Cryptography;

namespace Renterel.DataLayer.Tables
{
    /// <summary>
    /// Layer over AdresTableBase, tied to one administration.
    /// </summary>
    public abstract class AdresTable
        : AdresTableBase
    {
        protected AdresTable(Administratie database) : base(database)
        { }
    }
}
