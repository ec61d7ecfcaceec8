/*
 * Stores files as rows of a SQLite [files] table keyed by directory and file name, splitting each
 * file's bytes into numbered parts of at most ChunkSize bytes. Save first calls Delete for the
 * path, then inserts one row per part carrying the part number, the part count and the part's byte
 * length. Load sums those lengths, allocates a single buffer and copies the parts back in npart
 * order. GetFiles and GetDirectories list the stored content by grouping or de-duplicating those
 * rows. Path lookups apply UPPER to both sides, so they ignore letter case.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Globalization;
using System.IO;

using MelriNor;
using MelriNor.Data;

using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using CommonTypes.Data;


namespace Renterel.DataLayer.Tables.SQLite
{
	public class FilesystemSQLite : Filesystem
	{
		/// <summary>
		/// Maximum bytes per stored part: a 120000-byte file becomes three rows of 50000, 50000 and
		/// 20000 bytes.
		/// </summary>
		protected const int ChunkSize = 50000;

		#region mandatory action contracts

		/// <summary>
		/// These entity-style commands throw NotImplementedException, as do the id-based delete
		/// overloads, GetClauseProcessor and GetEntity below; this table is reached through the
		/// path-based methods instead.
		/// </summary>
		internal override string UndeleteCommand(IntCollection ids)
		{
			throw new System.NotImplementedException("Action not supported");
		}

		internal override string FlagDeleteCommand(IntCollection ids)
		{
			throw new System.NotImplementedException("Action not supported");
		}

		internal override string PurgeCommand()
		{
			throw new System.NotImplementedException("Action not supported");
		}

		internal override string DeleteCommand(IntCollection ids)
		{
			throw new System.NotImplementedException("Action not supported");
		}

		internal override string UpdateCommand(BaseEntity item, bool keepCM)
		{
			throw new System.NotImplementedException("Action not supported");
		}

		internal override string InsertCommand(BaseEntity item, bool keepCM)
		{
			throw new System.NotImplementedException("Action not supported");
		}


		internal override int AllocateRows(string tableName, int rowsToAllocate)
		{
			throw new System.NotImplementedException("Action not supported");
		}

		#endregion

		#region defaut action implementations

		protected override DeleteResult Delete(IntCollection ids)
		{
			throw new System.NotImplementedException("Action not supported");
		}

		public override DeleteResult Delete(int id)
		{
			throw new System.NotImplementedException("Action not supported");
		}

		public override DeleteResult FlagDelete(IntCollection ids, DeletedBy deletedBy)
		{
			throw new System.NotImplementedException("Action not supported");
		}

		public override DeleteResult FlagDelete(int id, DeletedBy deletedBy)
		{
			throw new System.NotImplementedException("Action not supported");
		}

		#endregion


		protected override QueryProcessor GetClauseProcessor()
		{
			throw new System.NotImplementedException("Action not supported");
		}

		protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
		{
			throw new System.NotImplementedException("Action not supported");
		}

		public FilesystemSQLite(Database db) : base(db)
		{
		}

		/// <summary>
		/// Passes on whatever GetCreated returns for the path, so a re-save can keep the existing
		/// creation time. When GetCreated returns null, the other overload uses the current UTC
		/// time.
		/// </summary>
		public override void Save(string file, byte[] data, System.DateTime modified)
		{
			System.DateTime? createdNullable = GetCreated(file);
			this.Save(file, data, modified, createdNullable);
		}

		public override void Save(string file, byte[] data, System.DateTime modified, System.DateTime? created)
		{
			// Delete(file) runs before any insert so that the new parts are not mixed with rows
			// already stored under the path.
			this.Delete(file);

			// Ceiling division: (120000 + 49999) / 50000 = 3. Empty data gives 0 parts, so nothing
			// is inserted after the delete, and Load then returns null for that path.
			int totalParts = ((data.Length + ChunkSize - 1) / ChunkSize);
			// One buffer is reused for every part; chunkLength from Read, written to [length],
			// records how many of its bytes belong to the current part.
			byte[] chunk = new byte[ChunkSize];
			MemoryStream sourceStream = new MemoryStream(data);

			string createdString;
			// Every part gets the same created and modified values, which lets the GROUP BY in
			// GetFiles fold a file's parts into one row.
			if (created.HasValue)
			{
				createdString = Database.EscapeString(Conversions.ToXmlDate(created.Value));
			}
			else
			{
				createdString = Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow));
			}

			for (int i = 0; i < totalParts; i++)
			{
				List<DbParameter> parameters = new List<DbParameter>();
				int chunkLength = sourceStream.Read(chunk, 0, ChunkSize);

				// Only the binary data is passed as a parameter; directory, file name and dates
				// are embedded as EscapeString literals, and npart counts from 1.
				string sql = "INSERT INTO [files] ([directory], [filename], [created], [modified], [data], [npart], [nparts], [length])" +
					" VALUES (" + Database.EscapeString(Filesystem.GetDirPart(file)) + ", " + Database.EscapeString(Filesystem.GetFilePart(file)) + ", "  +
					createdString+ ", " + Database.EscapeString(Conversions.ToXmlDate(modified)) + ", @data, " + ((int)(i + 1)).ToString() + ", " + totalParts.ToString() + ", " + ((int)chunkLength).ToString() + ")";

				SQLiteParameter parameter = new SQLiteParameter(System.Data.DbType.Binary, chunk);
				parameter.ParameterName = "@data";
				parameters.Add(parameter);

				Database.ExecuteNonQuerySql(sql, parameters);
			}

			sourceStream.Close();
			sourceStream.Dispose();
		}

		/// <summary>
		/// Returns null both when no row matches and when the parts add up to zero bytes. The total
		/// from SUM([length]) sizes the buffer, and then each part's [length] bytes are copied at a
		/// running offset: parts of 50000, 50000 and 20000 bytes land at offsets 0, 50000 and
		/// 100000.
		/// </summary>
		public override byte[] Load(string file)
		{
			int res = 0;
			object resultObject = Database.ExecuteScalarSql("SELECT SUM ([length]) FROM [files] WHERE UPPER([directory])=UPPER(" + Database.EscapeString(Filesystem.GetDirPart(file)) + ") AND UPPER([filename])=UPPER(" + Database.EscapeString(Filesystem.GetFilePart(file)) + ");");
			if ((resultObject != null) && (resultObject != System.DBNull.Value))
			{
				res = System.Convert.ToInt32(resultObject, CultureInfo.InvariantCulture);
			}

			if (res == 0)
			{
				return null;
			}

			byte[] data = new byte[res];

			SQLiteCommand cmd = new SQLiteCommand("SELECT [data],[length] FROM [files] WHERE UPPER([directory])=UPPER(" + Database.EscapeString(Filesystem.GetDirPart(file)) + ") AND UPPER([filename])=UPPER(" + Database.EscapeString(Filesystem.GetFilePart(file)) + ") ORDER BY [npart]");
			// The command runs directly on the database's open connection, which must be a
			// SQLiteConnection for this cast to succeed.
			cmd.Connection = (SQLiteConnection)this.Database.DataAccess.Connection;
			using (SQLiteDataReader dreader = cmd.ExecuteReader())
			{
				int destPosition = 0;

				while (dreader.Read())
				{
					int chunkLength = dreader.GetInt32(1);
					// Reads chunkLength bytes from the start of the part's blob into data at
					// destPosition; ORDER BY [npart] keeps the parts in the order they were saved.
					dreader.GetBytes(0, 0, data, destPosition, chunkLength);
					destPosition += chunkLength;
				}
			}

			return data;
		}

		/// <summary>
		/// Grouping by file name, directory, created and modified folds a file's part rows into one
		/// row whose length is the sum of its part lengths. A null directory lists files from every
		/// directory; otherwise the directory is matched without regard to letter case.
		/// </summary>
		public override FileCollection GetFiles(string directory)
		{
			FileCollection files = new FileCollection();
			string sql = "";
			if (directory == null)
			{
				sql = "SELECT [directory], [filename], SUM([length]) AS [length], [created], [modified] FROM [files] GROUP BY [filename],[directory],[created],[modified] ORDER BY UPPER([filename])";
			}
			else
			{
				sql = "SELECT [directory], [filename], SUM([length]) AS [length], [created], [modified] FROM [files] WHERE UPPER([directory])=UPPER(" + Database.EscapeString(directory) + ") GROUP BY [filename],[directory],[created],[modified] ORDER BY UPPER([filename])";
			}

			DataSet ds = Database.ExecuteSql(sql);

			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					foreach (DataRow dr in ds.Tables[0].Rows)
					{

						CommonTypes.Entities.File f = new CommonTypes.Entities.File();
						f.Directory = ((dr["directory"] != System.DBNull.Value) ? dr["directory"].ToString().Trim() : null);
						f.Name = ((dr["filename"] != System.DBNull.Value) ? dr["filename"].ToString().Trim() : null);
						f.ID = 0; // because files are identified by path and name in a SQLite database
						f.Length = (dr["length"] != DBNull.Value) ? System.Convert.ToInt32(dr["length"], CultureInfo.InvariantCulture) : 0;
						// A null created or modified value becomes 1 January 2000; non-null values
						// are cast directly to System.DateTime.
						f.Created = new CommonTypes.Entities.DateTime((dr["created"] != DBNull.Value) ? ((System.DateTime)dr["created"]) : new System.DateTime(2000, 1, 1));
						f.Modified = new CommonTypes.Entities.DateTime((dr["modified"] != DBNull.Value) ? ((System.DateTime)dr["modified"]) : new System.DateTime(2000, 1, 1));
						files.Add(f);
					}
				}

				ds.Dispose();
			}

			return files;
		}

		/// <summary>
		/// Lists each distinct non-empty directory name, trimmed and ordered without regard to
		/// letter case.
		/// </summary>
		public override StringCollection GetDirectories()
		{
			UniqueStringCollection directories = new UniqueStringCollection();

			DataSet ds = Database.ExecuteSql("SELECT DISTINCT [directory] FROM [files] WHERE [directory] <>'' ORDER BY UPPER([directory])");

			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					foreach (DataRow dr in ds.Tables[0].Rows)
					{
						directories.Add(dr["directory"].ToString().Trim());
					}
				}

				ds.Dispose();
			}

			return directories;
		}
	}
}
