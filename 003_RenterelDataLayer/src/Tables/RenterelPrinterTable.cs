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
    /// Concrete layer over the printer base, tied to the master database.
    /// </summary>
    public abstract class RenterelPrinterTable
        : RenterelPrinterTableBase
    {
        protected RenterelPrinterTable(Master database)
            : base(database)
        { }
    }
}
