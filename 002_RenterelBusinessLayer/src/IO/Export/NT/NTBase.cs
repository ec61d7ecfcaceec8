/*
 * Holds the business layer and administration that the NT export classes share. Omzetbelasting
 * returns false unless a derived class overrides it, and ToBDDateTime formats timestamps for the
 * derived classes.
 */
using System;
using CommonTypes.Entities;
using DateTime = System.DateTime;

namespace Renterel.BusinessLayer.IO.Export.NT
{
	/// <summary>
	/// Base-class for NT exports
	/// </summary>
	internal class NTBase
	{
        protected IxviVio BL;
        protected Renterel.BusinessLayer.RenterelObjects.Administratie Admin;

        public NTBase(IxviVio bl, Renterel.BusinessLayer.RenterelObjects.Administratie admin)
		{
            BL = bl;
            Admin = admin;
		}

        public virtual bool Omzetbelasting(string fileName, int boekjaar, bool alsAdminKantoor, AangifteGegevens aangifteGegevens, AangifteGegevens kantoorGegevens)
        {
            return false;
        }

        protected string ToBDDateTime(DateTime dt)
        {
            // Joins the year with the zero-padded month, day, hour and minute, so 5 March 2014
            // 09:07 gives "201403050907"; seconds are dropped.
            return dt.Year.ToString() + dt.Month.ToString().PadLeft(2, '0') + dt.Day.ToString().PadLeft(2, '0') + dt.Hour.ToString().PadLeft(2, '0') + dt.Minute.ToString().PadLeft(2, '0');
        }
	}
}
