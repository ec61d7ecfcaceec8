/*
 * Abstract layer over BoekjaarTableBase that only passes an Administratie database through to the
 * base constructor.
 */
using System.Data.OleDb;
using MelriNor.Data;
using CommonTypes.Entities;
using CommonTypes.Data;
using CommonTypes.Clauses;
using CommonTypes;

namespace Renterel.DataLayer.Tables
{
    public abstract class BoekjaarTable
        : BoekjaarTableBase
    {
        protected BoekjaarTable(Administratie database)
            : base(database)
        { }
    }
}
