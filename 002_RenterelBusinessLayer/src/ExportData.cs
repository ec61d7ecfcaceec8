/*
 * Defines combinable bit flags, each member a distinct power of two, so one integer can hold any
 * mix of data categories.
 */
using System;
using System.Web;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor;

namespace Renterel.BusinessLayer
{
    /// <summary>
    /// With Flags the values combine by bitwise OR: Deb | Cred gives 64 + 128 = 192, and None (0)
    /// means no category is chosen.
    /// </summary>
    [Flags]
    public enum ExportData
    {
        None = 0,
        Rekeningschema = 1,
        Rapport = 2,
        BTW = 4,
        Mutaties = 8,
        Artikelen = 16,
        Facturen = 32,
        Deb = 64,
        Cred = 128,
        Settings = 256,
        Valuta = 512,
        Files = 1024,
        BankSettings = 2048,
        Criteria = 4096,
    }
}
