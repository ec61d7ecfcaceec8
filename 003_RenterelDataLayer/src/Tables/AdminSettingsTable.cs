/*
 * Declares the contract for a store of text settings, read and written by key, that derived tables
 * implement over an Administratie database.
 */
using Renterel.DataLayer;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Data;
using CommonTypes.Entities;
using MelriNor;
using MelriNor.Data;
using System.Data.SqlClient;

namespace Renterel.DataLayer.Tables
{
	public abstract class AdminSettingsTable : AdministratieTable
	{
		public abstract string GetSetting(string stateKey);
		public abstract void SetSetting(string stateKey, string stateText);

		protected AdminSettingsTable(Administratie database)
			: base(database)
		{
		}
	}
}
