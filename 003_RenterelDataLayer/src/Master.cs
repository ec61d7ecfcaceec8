using System;
using MelriNor.Data;
using MelriNor.Xml;
using Renterel.DataLayer.Tables;

namespace Renterel.DataLayer
{
	public abstract class Master: IDisposable
	{
		internal Database database;

		public AdministratieInfoTable AdministratieInfo;
		public MasterSettingsTable Settings;
		public Filesystem Files;
		public RenterelPrinterTable Printers;
		protected int RequiredDatabaseVersion = 1;

		protected Master(string connectionString, CommonTypes.Log.ILog log, int commandTimeout)
		{
			// SetDatabase runs before SetTables so the tables can be built on the database. Both
			// are abstract calls made before any subclass constructor body runs.
			SetDatabase(connectionString, log, commandTimeout);
			SetTables();
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		~Master()
		{
			Dispose(false);
		}

		protected abstract void SetDatabase(string connectionString, CommonTypes.Log.ILog log, int commandTimeout);

		protected abstract void SetTables();

		public abstract void CheckDatabaseVersion();

		protected abstract void UpdateDatabase(int required, int current);

		public abstract bool TestDatabase();

		public abstract void RebuildDB();

		public abstract bool TableExists(string tableName);

		public void OpenConnection()
		{
			this.database.OpenConnection();
		}

		public void CloseConnection()
		{
			this.database.CloseConnection();
		}

		/// <summary>
		/// Called when you want to dispose from the object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposing the master disposes its database and, through it, the connection.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// Exit if we are only disposing managed resources when our 
			// finalizer still has to take care of unmanaged resources
			if (disposing)
				if (this.database != null) this.database.Dispose();
		}

		internal abstract string ToDBString(object o);
	}
}
