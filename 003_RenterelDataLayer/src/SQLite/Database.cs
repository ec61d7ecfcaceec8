/*
 * SQLite flavour of the database layer: it gives the base class SQLite DataAccess and
 * SearchCommand instances, so the shared code ends up building SQLite commands. It also offers a
 * static check on a file's first bytes. Its index builder uses CREATE INDEX IF NOT EXISTS and only
 * writes SQLite errors to debug output.
 */
using System;
using System.Data.SQLite;
using CommonTypes.Log;
using MelriNor;
using MelriNor.Data;

namespace Renterel.DataLayer.SQLite
{
	/// <summary>
	/// SQLite Database Layer
	/// </summary>
	public class Database: Renterel.DataLayer.Database
	{
		public Database(string connectionString, ILog log, int commandTimeout):
			base(connectionString, log, commandTimeout)
		{
		}
					
		internal override Renterel.DataLayer.DataAccess GetDataAccess(string connectionString, ILog log, int commandTimeout)
		{
			return new DataAccess(connectionString, log, commandTimeout);
		}

		internal override Renterel.DataLayer.SearchCommand GetSearchCommand(string tableName, Mode mode, Renterel.DataLayer.Database database)
		{
			return new SearchCommand(tableName, mode, database);
		}

		/// <summary>
		/// Reads the first 16 bytes of the file and hands them to Misc.Compare along with the fixed
		/// 16-byte table in magic; the file is opened read-only but shares ReadWrite, so other open
		/// handles on it do not block this open.
		/// </summary>
		public static bool CheckMagicString(string fileName)
		{
			byte[] file_magic = new byte[16];
			byte[] magic = new byte[] {0x53, 0x51, 0x4c, 0x69, 0x74, 0x65, 0x20, 0x66, 0x6F, 0x72, 0x6D, 0x61, 0x74, 0x20, 0x33, 0x00};

			// Open the file
			System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
			fs.Read(file_magic, 0, 16);
			bool ok = Misc.Compare(file_magic, magic);
			// Done
			fs.Close();
			fs.Dispose();

			return ok;
		}

		public override void CreateIndex(string tableName, string fieldName)
		{
			try
			{
				// Names are trimmed, so table 'files' and field 'filename' give
				// [IX_files_filename] ON [files] ([filename] ASC); IF NOT EXISTS lets repeat calls
				// pass without error.
				ExecuteNonQuerySql(@"CREATE INDEX IF NOT EXISTS [IX_" + tableName.Trim() + @"_" + fieldName.Trim() + @"] ON [" + tableName.Trim() + @"] ([" + fieldName.Trim() + @"] ASC) ;");
			}
			catch(SQLiteException ex)
			{
				// The caller gets no sign that the index was not created.
				System.Diagnostics.Debug.WriteLine("CreateIndex ["+fieldName+"] error: " + ex.Message);
			}
		}
	}
}
