/*
 * Acts as the central business-layer object: its constructor finds or creates the SQLite master
 * database, opens and checks it, and builds the Master object on top of it. Other methods open,
 * create and check single administraties through the SQL Server or SQLite data layer, chosen by
 * DatabaseType. Backup and Restore copy data between two opened administraties by calling the
 * import/export helpers in a fixed order, with the destination's events switched off in between.
 * Feedback calls go to an optional handler, and a shared SpecialPath is refreshed whenever master
 * settings change or an administratie is opened. Smaller helpers keep session values, program
 * dates shifted by DaysDelta, error logs and barcode images.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Globalization;

using MelriNor;
using MelriNor.Data;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Configuration;
using CommonTypes.Feedback;
using CommonTypes.Format;
using CommonTypes.Log;
using CommonTypes.Interfaces;
using Renterel.BusinessLayer.RenterelObjects;
using Renterel.BusinessLayer.IO.Conversie;
using Renterel.BusinessLayer.Barcode;

namespace Renterel.BusinessLayer {
	/// <summary>
	/// Implements IFeedback itself by forwarding every call to FeedbackHandler, so it can be passed
	/// to code that expects a feedback target even when no UI handler is set.
	/// </summary>
	public class IxviVio : IDisposable, IFeedback {
		// Info about a specific build
		public ApplicatieInfo AppInfo;
		// How many days the date has to be changed
		public double DaysDelta;
		// A demo version restricts certain functions
		public bool DemoVersion;
		// Guid of a single application instance, linked to SysApps in master database
		internal string InstanceGuid;
		// Renterel 3 to Renterel 4 Conversie
		public Renterel3Conversie Conversie;
		// Subsystems
		public Master Master;
		/// <summary>
		/// SQLite data-layer connection to the master database; it stays null when no data folder
		/// could be found or created, and it is released in Dispose(true).
		/// </summary>
		internal Renterel.DataLayer.Master dlMaster;
		// Application logs & feedback
		internal ILog Logs;
		/// <summary>
		/// Optional target of the feedback methods below; while it is null those methods do nothing
		/// and return 0 or false.
		/// </summary>
		public IFeedback FeedbackHandler;
		/// <summary>
		/// Created on first use by the four-argument GenerateBarcode, reused after that and
		/// released in Dispose.
		/// </summary>
		private Barcode.Barcode BarcodeGenerator;
  
		// Timer
		public CommonTypes.Feedback.Timer Timer = new CommonTypes.Feedback.Timer();
		// DataFormat
		public DataFormat DataFormat = DataFormat.DefaultFormat;
		// Special path values
		public SpecialPath SpecialPath = new SpecialPath();
		// Easy storage of values in BL scope
		public CaseInsensitiveDictionary<string> sessionValues = new CaseInsensitiveDictionary<string>();

		/// <summary>
		/// masterFile must not be null; an empty string selects the default file name. The folder
		/// is searched in a fixed order: common application data, then startupPath, then a newly
		/// created common application data folder.
		/// </summary>
		public IxviVio(string startupPath, CommonTypes.Log.ILog log, DatabaseType masterDatabaseType, 
				string instanceGuid, string masterFile, ApplicatieInfo appInfo) {
			AppInfo = appInfo;
			InstanceGuid = instanceGuid;
			
			// Get master database file path
			string path = "";
			// Default file name used when masterFile is empty; a rooted masterFile later fixes the
			// file location on its own.
			string masterFilePath = "RenterelMaster.db3";
			if(masterFile.Length > 0)
				masterFilePath = masterFile;

			// Logging object
			if(log != null)
				Logs = log;
		   
			// Check whether the Common Application Data folder "MelriNor/Renterel-4"
			// holds the master database
			if(path.Length == 0) {
				// First choice is the common application data folder, accepted only when it
				// already holds the master file.
				path = MelriNor.Misc.AddBS(MelriNor.Misc.AddBS(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)) +
								"MelriNor") + "Renterel-4";
				if(!System.IO.File.Exists(MelriNor.Misc.AddBS(path) + masterFilePath))
					path = "";
			}

			// Check application folder
			if(path.Length == 0) {
				// Second choice is the folder passed in as startupPath, again only when the master
				// file is already there.
				path = startupPath;
				if(!System.IO.File.Exists(MelriNor.Misc.AddBS(path) + masterFilePath)) {
					path = "";
				}
			}

			// If nothing found, create the datapath
			if(path.Length == 0) {
				try {
					// Neither folder holds the file, so the common application data folder is
					// created; CreateDirectory does not fail when it already exists. On an IO or
					// access failure the error is logged and path is cleared, which skips the
					// whole master setup below.
					path = MelriNor.Misc.AddBS(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)) + 
							"MelriNor" + Path.DirectorySeparatorChar + "Renterel-4";
					Directory.CreateDirectory(path);
				}
				catch(IOException e) {
					WriteErrorLog(e);
					path = "";
				}
				catch(UnauthorizedAccessException e) {
					WriteErrorLog(e);
					path = "";
				}
			}
			
			// Create a Master object
			if(path == null)
				path = "";
			// Only with a usable folder are dlMaster, Master and Conversie created; otherwise they
			// stay null and DataDirectory returns null.
			if(path.Length > 0) {
				FileInfo destinationFile;
				// A rooted masterFile is used as it is, and the folder search above then only
				// decides whether this block runs. A relative name is placed in the chosen folder,
				// so "m.db3" becomes path plus "m.db3".
				if(Path.IsPathRooted(masterFilePath))
					destinationFile = new FileInfo(masterFilePath);
				else
					destinationFile = new FileInfo(MelriNor.Misc.AddBS(path) + masterFilePath);
				// An existing read-only file stops construction with an exception; a file that
				// does not exist passes this check.
				if(destinationFile.Exists && destinationFile.IsReadOnly)
					throw new InvalidOperationException("Master database is alleen lezen");
				dlMaster = new Renterel.DataLayer.SQLite.Master("Data Source=" + 
						destinationFile.FullName + "; Version=3;", log, 2);
				// The connection must be open before the test. A database that fails TestDatabase
				// is rebuilt, and only then is its version checked, so Master is built on a tested
				// and version-checked database.
				dlMaster.OpenConnection();
				if(!dlMaster.TestDatabase())
					dlMaster.RebuildDB();

				// Check database version
				dlMaster.CheckDatabaseVersion();

				// Init class
				Master = new Master(this);
				// Master takes this instance in its constructor and is initialised before the
				// settings subscription below, which uses Master.Settings.
				Master.Init();
				
				// Conversie
				Conversie = new Renterel3Conversie(this);
				
				// Any later change of the master settings refreshes the special paths, so a
				// changed data folder is picked up.
				Master.Settings.SettingsChanged +=
						new MasterSettings.SettingsChangedHandler(Settings_SettingsChanged);
			}
			
			// Runs even when Master is null; DataDirectory is then null.
			UpdateSpecialPaths(null);
		}

		#region Destructor and Dispose
		/// <summary>
		/// Passes false, so the finalizer releases nothing; the data connection and the barcode
		/// generator are released only through Dispose().
		/// </summary>
		~IxviVio() {
			Dispose(false);
		}
		#endregion

		#region Settings Events
		private void Settings_SettingsChanged() {
			UpdateSpecialPaths(null);
		}
		#endregion
		
		#region Paths
		/// <summary>
		/// Read from the master setting "datafolder"; null while no Master exists.
		/// </summary>
		public string DataDirectory {
			get {
				if(Master!= null)
					return Master.Settings.GetSetting("datafolder");
				return null;
			}
		}
		public string RenterelDirectory {
			get {
				// Folder of the running executable, taken from the Windows Forms Application
				// class.
				FileInfo fileInfo = new FileInfo(Application.ExecutablePath);
				return fileInfo.Directory.FullName;
			}
		}
		/// <summary>
		/// Copies the current data and program folders into the shared SpecialPath, then the
		/// administratie folder when an administratie is given.
		/// </summary>
		protected void UpdateSpecialPaths(Administratie admin) {
			SpecialPath.DataDirectory = DataDirectory;
			SpecialPath.RenterelDirectory = RenterelDirectory;
			UpdateAdminSpecialPaths(admin);
		}
		/// <summary>
		/// With a null admin the administratie folder is left as it was, so a settings change keeps
		/// the folder of the last opened administratie; a database that is not file based clears
		/// it.
		/// </summary>
		protected void UpdateAdminSpecialPaths(Administratie admin) {
			if(admin != null) {
				if(admin.AdministratieInfo.FileBased)
					SpecialPath.AdministratieDirectory = admin.AdministratieInfo.SpecialPath.AdministratieDirectory;
				else
					SpecialPath.AdministratieDirectory = null;
			}
		}
		#endregion

		#region Open
		/// <summary>
		/// Full open: the result of the version check becomes the administratie's State, and the
		/// object is initialised and enlisted. Returns null when the type is unknown or the data
		/// layer could not be created.
		/// </summary>
		public Administratie OpenAdministratie(CommonTypes.Entities.AdministratieInfo admin) {
			Administratie ad = _OpenAdministratie(admin);
			if(ad == null)
				return null;
			AdminVersionCheck result = ad.CheckDatabaseVersion();
			ad.ImportExport = false;
			ad.State = result;
			ad.InitMembers();
			ad.Enlist();
			return ad;
		}
		/// <summary>
		/// Returns the object right after data-layer initialisation, without version check,
		/// InitMembers or Enlist; _OpenAdministratie still writes the lastversionaccess setting.
		/// </summary>
		public Administratie PeekAdministratie(CommonTypes.Entities.AdministratieInfo admin) {
			Administratie ad = _OpenAdministratie(admin);
			return ad;
		}
		/// <summary>
		/// Marks the administratie for import/export, runs the version check without keeping its
		/// result, and skips Enlist; SetAdministratieRegInfo uses it for a short open, write and
		/// close cycle.
		/// </summary>
		public Administratie OpenAdministratieForImportExport(CommonTypes.Entities.AdministratieInfo admin) {
			Administratie ad = _OpenAdministratie(admin);
			if(ad != null) {
				ad.ImportExport = true;
				ad.CheckDatabaseVersion();
				ad.InitMembers();
			}
			return ad;
		}

		/// <summary>
		/// Shared first step of the three open methods. A DatabaseType other than SQLServer or
		/// SQLite leaves dl null, so null is returned. Master must exist, because this method
		/// updates the stored path of SQLite administraties and stamps lastversionaccess with the
		/// application version on each successful open.
		/// </summary>
		private Administratie _OpenAdministratie(CommonTypes.Entities.AdministratieInfo admin) {
			Administratie ad = null;
			Renterel.DataLayer.Administratie dl = null;
			switch(admin.Type) {
				case DatabaseType.SQLServer:
					dl = Renterel.DataLayer.SQL.Administratie.CreateDL(admin, Logs);
					break;
				case DatabaseType.SQLite:
					dl = Renterel.DataLayer.SQLite.Administratie.CreateDL(admin, Logs);
					if(dl != null)
						Master.AdministratieInfo.UpdateFQPath(admin);
					break;
			}
			if(dl != null) {
				ad = new Administratie(this, admin);
				ad.Init(dl);
				// Points SpecialPath at this administratie's folder before the caller initialises
				// members.
				UpdateSpecialPaths(ad);
				ad.Settings.SetSetting("lastversionaccess", Master.BusinessLayer.AppInfo.VersionLong);
			}
			return ad;
		}
		#endregion

		#region Administratie Management Functions
		public bool CreateEmptyAdministratie(CommonTypes.Entities.AdministratieInfo admin) {
			return CreateEmptyAdministratie(admin, null, null, false, false);
		}
		/// <summary>
		/// SpecialPath is attached to admin first. For SQL Server the empty database is created and
		/// then its tables; for SQLite only the create call runs. In both cases the master
		/// registration data is then copied into the new administratie, and a failed step returns
		/// false.
		/// </summary>
		public bool CreateEmptyAdministratie(CommonTypes.Entities.AdministratieInfo admin, 
				string saUserName, string saPassword, bool winSecurity, bool createUser) {
			admin.SpecialPath = SpecialPath;
			switch(admin.Type) {
				case DatabaseType.SQLServer:
					if(Renterel.DataLayer.SQL.Administratie.CreateEmptyAdministratie(admin, 
							saUserName, saPassword, winSecurity, Logs, createUser)) {
						// CreateTables also writes the registration data when it succeeds, so on
						// this path the same data is written once more.
						if(CreateTables(admin)) {
							// Set registration data
							SetAdministratieRegInfo(admin, Master.Settings.GetRegistratieData());
							return true;
						}
					}
					break;
				case DatabaseType.SQLite:
					if(Renterel.DataLayer.SQLite.Administratie.CreateEmptyAdministratie(admin, Logs)) {
						// Set registration data
						SetAdministratieRegInfo(admin, Master.Settings.GetRegistratieData());
						return true;
					}
					break;
			}
			return false;
		}
		/// <summary>
		/// SQLite has no separate table step here and reports success; an unknown type returns
		/// false.
		/// </summary>
		public bool CreateTables(CommonTypes.Entities.AdministratieInfo admin) {
			admin.SpecialPath = SpecialPath;
			switch(admin.Type) {
				case DatabaseType.SQLServer:
					if(Renterel.DataLayer.SQL.Administratie.CreateTables(admin, Logs)) {
						SetAdministratieRegInfo(admin, Master.Settings.GetRegistratieData());
						return true;
					}
					break;
				case DatabaseType.SQLite:
					return true;
			}
			return false;
		}
		// Set registratie
		private void SetAdministratieRegInfo(CommonTypes.Entities.AdministratieInfo admin, CommonTypes.Entities.Registratie r) {
			// Opens in import/export mode, writes the data, then closes and disposes; when the
			// open returns null nothing is written and nothing is reported.
			Administratie administratie = OpenAdministratieForImportExport(admin);
			if(administratie != null) {
				administratie.Settings.SetRegistratieData(r);
				administratie.Close();
				administratie.Dispose();
			}
		}

		public CheckAdminInfoResult CheckAdminInfo(CommonTypes.Entities.AdministratieInfo admin) {
			switch(admin.Type) {
				case DatabaseType.SQLServer:
					return Renterel.DataLayer.SQL.Administratie.CheckAdminInfo(admin, Logs);
				case DatabaseType.SQLite:
					return Renterel.DataLayer.SQLite.Administratie.CheckAdminInfo(admin, Logs);
			}
			// Unknown database types are reported as NotFound.
			return CheckAdminInfoResult.NotFound;
		}
		#endregion
		
		#region Application Context
		/// <summary>
		/// Values are stored in the current AppDomain, so they are shared by all code in that
		/// domain, not kept per IxviVio instance.
		/// </summary>
		internal void SetAppContext(string key, object data) {
			AppDomain.CurrentDomain.SetData(key, data);
		}
		/// <summary>
		/// A key whose value is null counts as absent, so after ClearAppContext this returns false.
		/// </summary>
		internal bool CheckAppContext(string key) {
			if(AppDomain.CurrentDomain.GetData(key) == null)
				return false;
			return true;
		}
		internal object GetAppContext(string key) {
			return AppDomain.CurrentDomain.GetData(key);
		}
		internal void ClearAppContext(string key) {
			SetAppContext(key, null);
		}
		#endregion

		#region Feedback
		public void SetFeedbackHandler(IFeedback feedback) {
			FeedbackHandler = feedback;
		}
		public void AddMessage(CommonTypes.Feedback.Message msg) {
			if(FeedbackHandler != null)
				FeedbackHandler.AddMessage(msg);
		}
		public void Timestamp(int id, string text) {
			if(FeedbackHandler != null)
				FeedbackHandler.Timestamp(id, text);
		}
		public void WriteDebug(string text) {
			if(FeedbackHandler != null)
				FeedbackHandler.WriteDebug(text);
		}
		public void OpenProgressFeedback(string text, bool AllowCancel) {
			if(FeedbackHandler != null)
				FeedbackHandler.OpenProgressFeedback(text, AllowCancel);
		}
		public void ClearProgressFeedback() {
			if(FeedbackHandler != null)
				FeedbackHandler.ClearProgressFeedback();
		}
		public void SetProgressFeedbackTitle(string text) {
			if(FeedbackHandler != null)
				FeedbackHandler.SetProgressFeedbackTitle(text);
		}
		public int SetProgressFeedbackAction(int index, string text) {
			if(FeedbackHandler != null)
				return FeedbackHandler.SetProgressFeedbackAction(index, text);
			// Without a handler 0 is returned.
			return 0;
		}
		public bool GetProgressFeedbackCancelRequest() {
			if(FeedbackHandler != null)
				return FeedbackHandler.GetProgressFeedbackCancelRequest();
			// Without a handler no cancel is ever requested, so the Backup and Restore loops run
			// to the end.
			return false;       
		}
		public void CloseProgressFeedback() {
			if(FeedbackHandler != null)
				FeedbackHandler.CloseProgressFeedback();
		}
		public void OpenModalProgressFeedback(string text, bool AllowCancel, ThreadStart ts) {
			if(FeedbackHandler != null)
				FeedbackHandler.OpenModalProgressFeedback(text, AllowCancel, ts);
		}
		#endregion

		#region Dispose
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Only the explicit Dispose path releases dlMaster and BarcodeGenerator; the finalizer
		/// path does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if(disposing) {
				if(dlMaster != null)
					dlMaster.Dispose();
				if(BarcodeGenerator != null)
					BarcodeGenerator.Dispose();
			}
		}
		#endregion

		#region Session Values
		/// <summary>
		/// An empty key yields null, and so does a key that was never set.
		/// </summary>
		public string GetSessionValue(string key) {
			if(key.Length == 0)
				return null;
			if(sessionValues.ContainsKey(key))
				return sessionValues[key];
			return null;
		}
		/// <summary>
		/// A missing or empty value is replaced by a non-empty default, which is also stored, so
		/// later reads without a default see it. Example: with nothing stored under "x",
		/// GetSessionValue("x", "5") stores and returns "5"; with default "" it returns null.
		/// </summary>
		public string GetSessionValue(string key, string defaultValue) {
			string ret = GetSessionValue(key);
			if(ret == null || (ret != null && ret.Length == 0)) {
				if(defaultValue.Length > 0) {
					SetSessionValue(key, defaultValue);
					return defaultValue;
				}
			}
			return ret;
		}
		public void SetSessionValue(string key, string value) {
			// Empty keys are ignored; a null value is stored as it is and reads back as null.
			if(key.Length > 0)
				sessionValues[key] = value;
		}
		public bool GetSessionBool(string key) {
			// The first read of an unset key stores "false" through the default mechanism.
			return Conversions.StringToBool(GetSessionValue(key, "false"));
		}
		public void SetSessionBool(string key, bool value) {
			SetSessionValue(key, value ? "true" : "false");
		}
		#endregion

		#region Backup / Restore
		/// <summary>
		/// Copies the chosen parts of source into destination for the given boekjaren, limiting
		/// mutaties to the range from start to end. Destination events are off for the whole copy;
		/// they are switched back on, reloaded and refreshed at the end even after a failure or a
		/// cancel. The return value tells whether every step succeeded.
		/// </summary>
		public bool Backup(IntCollection boekjaren,
			CommonTypes.Entities.Date start, CommonTypes.Entities.Date end,
			Administratie source, Administratie destination, ExportData eds, MergeMode mergeMode) {
			bool result = true;
			// Administratie & boekjaren
			destination.DisableDatabaseEventHandler = true;
			destination.DisableDatabaseEvents = true;
			destination.DisableInternalEvents = true;
			
			// Base tables
			result = ImportExportBaseTables(source, destination, "backup", eds, boekjaren, mergeMode);

			//Mutaties
			if(result && boekjaren.Count > 0 && (eds & ExportData.Mutaties) == ExportData.Mutaties) {
				// Each boekjaar is created in the destination before its mutaties are imported; a
				// cancel request or a failed import stops the loop and skips the later steps.
				foreach(int boekjaar in boekjaren) {
					if(GetProgressFeedbackCancelRequest()) {
						result = false;
						break;
					}
					destination.Boekjaar.CreateBoekjaar(boekjaar);
					result = destination.Mutatie.ImportMutaties(source, boekjaar, start, end, mergeMode);
					if(!result)
						break;
				}
			}

			// Other tables
			if(result) {
				result = ImportExportOtherTables(source, destination, "backup", eds, mergeMode);
			}

			//Facturen: updaten van DoorgeboektStatus
			if(result){
				// The status update runs after facturen and mutaties are in place, and only when
				// facturen were part of the copy.
				if((eds & ExportData.Facturen) == ExportData.Facturen) {
					destination.Facturen.UpdateDoorgeboektStatus();
				}
			}
			// Switched back on before SendReloadEvent and Refresh, on success and failure alike.
			destination.DisableDatabaseEventHandler = false;
			destination.DisableDatabaseEvents = false;
			destination.DisableInternalEvents = false;
			SetProgressFeedbackAction(99999, "Scherminhoud verversen...");
			destination.SendReloadEvent();
			SetProgressFeedbackAction(99999, "Systeemtabellen inlezen...");
			destination.Refresh();
			return result;
		}

		/// <summary>
		/// Follows the same sequence as Backup, with "import" as message and no date range. Each
		/// boekjaar in the list is visited even when mutaties are not selected, and only a cancel
		/// request ends the loop early.
		/// </summary>
		public bool Restore(Administratie source, Administratie destination, IntCollection boekjaren, 
				ExportData eds, MergeMode mergeMode) {
			bool result = true;
			destination.DisableDatabaseEventHandler = true;
			destination.DisableDatabaseEvents = true;
			destination.DisableInternalEvents = true;

			// Base tables
			result = ImportExportBaseTables(source, destination, "import", eds, boekjaren, mergeMode);

			//Mutaties
			if(result) {
				foreach(int boekjaar in boekjaren) {
					if(GetProgressFeedbackCancelRequest()) {
						result = false;
						break;
					}
					if((eds & ExportData.Mutaties) == ExportData.Mutaties) {
						destination.Mutatie.ImportMutaties(source, boekjaar, mergeMode);
					}
				}
			}

			// Other tables
			if(result) {
				result = ImportExportOtherTables(source, destination, "import", eds, mergeMode);
			}

			//Facturen: updaten van DoorgeboektStatus
			if(result){
				if((eds & ExportData.Facturen) == ExportData.Facturen) {
					destination.Facturen.UpdateDoorgeboektStatus();
				}
			}
			destination.DisableDatabaseEventHandler = false;
			destination.DisableDatabaseEvents = false;
			destination.DisableInternalEvents = false;
			SetProgressFeedbackAction(99999, "Scherminhoud verversen...");
			destination.SendReloadEvent();
			SetProgressFeedbackAction(99999, "Systeemtabellen inlezen...");
			destination.Refresh();
			return result;
		}

		// Handle interdependent import/export operations
		public bool ImportExportBaseTables(Administratie source, Administratie destination, string msg, 
				ExportData eds, IntCollection boekjaren, MergeMode mergeMode) {
			bool result = true;
			
			// Rekeningschema
			if((eds & ExportData.Rekeningschema) == ExportData.Rekeningschema && result) {
				result = destination.Rekeningschema.ImportExport(source, destination, msg, mergeMode);
			}

			// Rapport
			if((eds & ExportData.Rapport) == ExportData.Rapport && result) {
				result = destination.Rapport.ImportExport(source, destination, msg);
			}

			// BTW
			if((eds & ExportData.BTW) == ExportData.BTW && result) {
				result = destination.BTWGroep.ImportExport(source, destination, msg);
			}
			
			// Boekjaar, Mutaties
			if((eds & ExportData.Mutaties) == ExportData.Mutaties && result) {
				result = destination.Boekjaar.ImportExport(source, destination, msg, boekjaren);
			}

			// Instellingen
			if(result) {
				ImportExportSettings(source, destination, eds);
			}

			return result;
		}

		// Instellingen
		public void ImportExportSettings(Administratie source, Administratie destination, ExportData eds) {
			if((eds & ExportData.Settings) == ExportData.Settings) {
				SetProgressFeedbackAction(99999, "Instellingen...");

				// Voorkeur tab
				destination.Settings.SetSetting("defaultdeb", source.Settings.GetSetting("defaultdeb"));
				destination.Settings.SetSetting("omslagnr", source.Settings.GetSetting("omslagnr"));
				destination.Settings.SetSetting("defaultkas", source.Settings.GetSetting("defaultkas"));
				destination.Settings.SetSetting("contantdesc", source.Settings.GetSetting("contantdesc"));
				destination.Settings.SetSetting("factprint", source.Settings.GetSetting("factprint"));
				destination.Settings.SetSetting("ordprint", source.Settings.GetSetting("ordprint"));
				destination.Settings.SetSetting("contprint", source.Settings.GetSetting("contprint"));

				// Algemeen tab
				destination.Settings.SetSetting("factregeltype", source.Settings.GetSetting("factregeltype"));
				destination.Settings.SetSetting("contantdesc", source.Settings.GetSetting("contantdesc"));
				destination.Settings.SetSetting("mutshowextra", source.Settings.GetSetting("mutshowextra"));
				destination.Settings.SetSetting("mutextratitle", source.Settings.GetSetting("mutextratitle"));
				destination.Settings.SetSetting("obnul", source.Settings.GetSetting("obnul"));
				destination.Settings.SetSetting("obnulkaart", source.Settings.GetSetting("obnulkaart"));
				destination.Settings.SetSetting("btwnul", source.Settings.GetSetting("btwnul"));
				destination.Settings.SetSetting("btwnulkaart", source.Settings.GetSetting("btwnulkaart"));
				destination.Settings.SetSetting("factshowextra", source.Settings.GetSetting("factshowextra"));
				destination.Settings.SetSetting("factextratitle", source.Settings.GetSetting("factextratitle"));

				// Voorraadopties tab
				destination.Settings.SetSetting("invmutatiebtw", source.Settings.GetSetting("invmutatiebtw"));
				destination.Settings.SetSetting("invartbtw", source.Settings.GetSetting("invartbtw"));
				destination.Settings.SetSetting("invfakbtw", source.Settings.GetSetting("invfakbtw"));

				// Mutaties tab
				destination.Settings.SetSetting("verzamelscheiding", source.Settings.GetSetting("verzamelscheiding"));
				destination.Settings.SetSetting("maakmutatiescont", source.Settings.GetSetting("maakmutatiescont"));
				destination.Settings.SetSetting("maakmutatiesfact", source.Settings.GetSetting("maakmutatiesfact"));
				destination.Settings.SetSetting("telebankierendesc", source.Settings.GetSetting("telebankierendesc"));

				// Extra omschrijvingen Debiteuren tab
				destination.Settings.SetSetting("debextra1", source.Settings.GetSetting("debextra1").Trim());
				destination.Settings.SetSetting("debextra2", source.Settings.GetSetting("debextra2").Trim());
				destination.Settings.SetSetting("debextra3", source.Settings.GetSetting("debextra3").Trim());
				destination.Settings.SetSetting("debextra4", source.Settings.GetSetting("debextra4").Trim());
				destination.Settings.SetSetting("debextra5", source.Settings.GetSetting("debextra5").Trim());
				destination.Settings.SetSetting("debextra6", source.Settings.GetSetting("debextra6").Trim());
				destination.Settings.SetSetting("debextra7", source.Settings.GetSetting("debextra7").Trim());
				destination.Settings.SetSetting("debextra8", source.Settings.GetSetting("debextra8").Trim());
				destination.Settings.SetSetting("debextra9", source.Settings.GetSetting("debextra9").Trim());
				destination.Settings.SetSetting("debextra10", source.Settings.GetSetting("debextra10").Trim());

				// Extra omschrijvingen Artikelen tab
				destination.Settings.SetSetting("artextra1", source.Settings.GetSetting("artextra1").Trim());
				destination.Settings.SetSetting("artextra2", source.Settings.GetSetting("artextra2").Trim());
				destination.Settings.SetSetting("artextra3", source.Settings.GetSetting("artextra3").Trim());
				destination.Settings.SetSetting("artextra4", source.Settings.GetSetting("artextra4").Trim());
				destination.Settings.SetSetting("artextra5", source.Settings.GetSetting("artextra5").Trim());
				destination.Settings.SetSetting("artextra6", source.Settings.GetSetting("artextra6").Trim());
				destination.Settings.SetSetting("artextra7", source.Settings.GetSetting("artextra7").Trim());
				destination.Settings.SetSetting("artextra8", source.Settings.GetSetting("artextra8").Trim());
				destination.Settings.SetSetting("artextra9", source.Settings.GetSetting("artextra9").Trim());
				destination.Settings.SetSetting("artextra10", source.Settings.GetSetting("artextra10").Trim());

				// Afdrukken
				destination.Settings.SetDefaultPrintTemplate("artikel", source.Settings.GetDefaultPrintTemplate("artikel"));
				destination.Settings.SetDefaultPrintTemplate("contantbon", source.Settings.GetDefaultPrintTemplate("contantbon"));
				destination.Settings.SetDefaultPrintTemplate("debcred", source.Settings.GetDefaultPrintTemplate("debcred"));
				destination.Settings.SetDefaultPrintTemplate("factuur", source.Settings.GetDefaultPrintTemplate("factuur"));
				destination.Settings.SetDefaultPrintTemplate("order", source.Settings.GetDefaultPrintTemplate("order"));
				destination.Settings.SetDefaultPrintTemplate("rapport", source.Settings.GetDefaultPrintTemplate("rapport"));
				destination.Settings.SetDefaultPrintTemplate("rekkaart", source.Settings.GetDefaultPrintTemplate("rekkaart"));
				destination.Settings.SetDefaultPrintTemplate("rekschema", source.Settings.GetDefaultPrintTemplate("rekschema"));

				// E-mail
				destination.Settings.SetDefaultEmailTemplatePath("artikel", source.Settings.GetDefaultEmailTemplatePath("artikel"));
				destination.Settings.SetDefaultEmailTemplatePath("contantbon", source.Settings.GetDefaultEmailTemplatePath("contantbon"));
				destination.Settings.SetDefaultEmailTemplatePath("debcred", source.Settings.GetDefaultEmailTemplatePath("debcred"));
				destination.Settings.SetDefaultEmailTemplatePath("factuur", source.Settings.GetDefaultEmailTemplatePath("factuur"));
				destination.Settings.SetDefaultEmailTemplatePath("order", source.Settings.GetDefaultEmailTemplatePath("order"));
				destination.Settings.SetDefaultEmailTemplatePath("rapport", source.Settings.GetDefaultEmailTemplatePath("rapport"));
				destination.Settings.SetDefaultEmailTemplatePath("rekkaart", source.Settings.GetDefaultEmailTemplatePath("rekkaart"));
				destination.Settings.SetDefaultEmailTemplatePath("rekschema", source.Settings.GetDefaultEmailTemplatePath("rekschema"));

				// Valuta
				destination.Settings.SetSetting("valuta", source.Settings.GetSetting("valuta"));
				destination.Settings.SetSetting("valutaart", source.Settings.GetSetting("valutaart"));
				destination.Settings.SetSetting("valutafak", source.Settings.GetSetting("valutafak"));

				SetProgressFeedbackAction(99999, "Instellingen verwerkt...");
			}
		}
		
		// Handle interdependent import/export operations
		public bool ImportExportOtherTables(Administratie source, Administratie destination, string msg,
              ExportData eds, MergeMode mergeMode) {
			bool result = true;
			
			// Products
			if((eds & ExportData.Artikelen) == ExportData.Artikelen && result) {
				result = destination.Artikelen.ImportExport(source, destination, msg);
			}

			// Facturen after products!!
			if((eds & ExportData.Facturen) == ExportData.Facturen && result) {
				result = destination.Facturen.ImportExport(source, destination, msg, mergeMode);
			}

			// Debiteuren
			if((eds & ExportData.Deb) == ExportData.Deb && result) {
				result = destination.DebCred.ImportExportDeb(source, destination, msg);
			}

			// Crediteuren
			if((eds & ExportData.Cred) == ExportData.Cred && result) {
				result = destination.DebCred.ImportExportCred(source, destination, msg);
			}

			// Valuta
			if((eds & ExportData.Valuta) == ExportData.Valuta && result) {
				result = destination.Valuta.ImportExport(source, destination, msg);
				// Exchange rates are imported only after a successful valuta import.
				if(result)
					result = destination.ExchangeRate.ImportExport(source, destination, msg);
			}

			// Files
			if((eds & ExportData.Files) == ExportData.Files && result) {
				result = destination.AdminFiles.ImportExport(source, destination, msg);
			}

			// Bankinstellingen
			if((eds & ExportData.BankSettings) == ExportData.BankSettings && result) {
				result = destination.BankSettings.ImportExport(source, destination, msg);
			}
			// Criteria
			if((eds & ExportData.Criteria) == ExportData.Criteria && result) {
				result = destination.Criteria.ImportExport(source, destination, msg);
			}

			return result;
		}
		#endregion

		#region Dates Times
		/// <summary>
		/// Takes the date part of the shifted program time.
		/// </summary>
		public CommonTypes.Entities.Date GetProgramDate() {
			return new CommonTypes.Entities.Date(GetProgramDateTime().Value);
		}
		/// <summary>
		/// Local time plus DaysDelta days, fractions included: DaysDelta = 1.5 moves the clock 36
		/// hours ahead, which moves GetProgramDate by one or two days depending on the hour.
		/// </summary>
		public CommonTypes.Entities.DateTime GetProgramDateTime() {
			System.DateTime today = System.DateTime.Now;
			today = today.AddDays(DaysDelta);
			return new CommonTypes.Entities.DateTime(today);
		}
		#endregion

		#region Error handling
		/// <summary>
		/// Writes one error-log entry with sections for exception types, messages and stack traces,
		/// then the outer message and a separator line; Logs must be set.
		/// </summary>
		public void WriteErrorLog(Exception ex) {
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Exception classes:   ");
			sb.Append(GetExceptionTypeStack(ex));
			sb.AppendLine("");
			sb.AppendLine("Exception messages: ");
			sb.Append(GetExceptionMessageStack(ex));
			sb.AppendLine("");
			sb.AppendLine("Stack Traces:");
			sb.Append(GetExceptionCallStack(ex));
			sb.AppendLine("");
			sb.Append(ex.Message);
			sb.Append("===================================================================================");
			sb.Append("===================================================================================");
			Logs.ErrorLog.Write(sb.ToString());
		}
		/// <summary>
		/// Recurses down to the innermost exception and returns its type indented by three spaces;
		/// each outer level only adds a line break.
		/// </summary>
		private string GetExceptionTypeStack(Exception e) {
			if(e.InnerException != null) {
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(GetExceptionTypeStack(e.InnerException));
				return sb.ToString();
			}
			return "   " + e.GetType().ToString();
		}
		/// <summary>
		/// Same descent as above, ending with the innermost message.
		/// </summary>
		private string GetExceptionMessageStack(Exception e) {
			if(e.InnerException != null) {
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(GetExceptionMessageStack(e.InnerException));
				return sb.ToString();
			}
			return "   " + e.Message;
		}
		/// <summary>
		/// Same descent, ending with the innermost stack trace.
		/// </summary>
		private string GetExceptionCallStack(Exception e) {
			if(e.InnerException != null) {
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(GetExceptionCallStack(e.InnerException));
				return sb.ToString();
			}
			return e.StackTrace;
		}
		#endregion

		#region Barcodes
		/// <summary>
		/// Blank text gives null without touching the generator. The shared generator is created on
		/// first use and reused; an encoding failure is logged and null is returned.
		/// </summary>
		public System.Drawing.Image GenerateBarcode(string text, string encoding, int width, int height) {
			if(text.Trim().Length == 0)
				return null;
			if(BarcodeGenerator == null)
				BarcodeGenerator = new Barcode.Barcode();
			System.Drawing.Image barcode = null;
			try {         
				barcode = BarcodeGenerator.Encode(GetEncoding(encoding), text.Trim(), width, height);
			}
			catch(Exception x) {
				WriteErrorLog(x);
			}
			return barcode;
		}
		public System.Drawing.Image GenerateBarcode(string text, string encoding) {
			if(text.Trim().Length == 0)
				return null;
			// Uses a short-lived generator that is disposed here; an encoding failure is dropped
			// without logging and null is returned.
			Barcode.Barcode bbb = new Barcode.Barcode();
			System.Drawing.Image barcode = null;
			try {
				barcode = bbb.Encode(GetEncoding(encoding), text.Trim());
			}
			catch(Exception){
			}
			bbb.Dispose();
			bbb = null;
			return barcode;
		}
		private Barcode.TYPE GetEncoding(string encoding) {
			// Case and surrounding spaces are ignored, and unknown names fall back to CODE128.
			// Example: " ean13" maps to EAN13, "QR" to CODE128.
			switch(encoding.ToUpper(CultureInfo.InvariantCulture).Trim()) {
				case "EAN8": return Barcode.TYPE.EAN8;
				case "EAN13": return Barcode.TYPE.EAN13;
				case "CODE11": return Barcode.TYPE.CODE11;
				case "CODE128": return Barcode.TYPE.CODE128;
				case "CODE128A": return Barcode.TYPE.CODE128A;
				case "CODE128B": return Barcode.TYPE.CODE128B;
				case "CODE128C": return Barcode.TYPE.CODE128C;
			}
			return Barcode.TYPE.CODE128;
		}
		#endregion
	}
}
