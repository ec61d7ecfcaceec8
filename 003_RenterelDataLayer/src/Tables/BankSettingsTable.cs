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
    /// Concrete layer over the bank settings base, tied to one administration.
    /// </summary>
    public abstract class BankSettingsTable
        : BankSettingsTableBase
    {
        protected BankSettingsTable(Administratie database)
            : base(database)
        { }
    }
}
