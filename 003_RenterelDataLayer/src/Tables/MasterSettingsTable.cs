/*
 * Declares a key/value settings contract for master-database tables: read a setting's text by key,
 * or store text under a key.
 */
using CommonTypes;
using Renterel.DataLayer;

namespace Renterel.DataLayer.Tables
{
	public abstract class MasterSettingsTable: MasterTable
	{
		public abstract string GetSetting(string stateKey);
		public abstract void SetSetting(string stateKey, string stateText);

		protected MasterSettingsTable(Master database) : base(database) { }
	}
}//end namespace
