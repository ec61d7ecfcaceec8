/*
 * Stores files as rows of the SQL Server [files] table, keyed by directory and file name, with
 * each file's bytes split into numbered chunk rows. Save writes the chunks. Load adds up their
 * lengths and stitches them back together in npart order. GetFiles and GetDirectories list the
 * stored files by grouping the chunk rows. Load and GetFiles match directory and name
 * case-insensitively by applying UPPER on both sides. The ID-based table operations in the first
 * region throw NotImplementedException.
 */
#region references

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Text;
using CommonTypes.Clauses;
using CommonTypes.Data;
using CommonTypes.Entities;
using MelriNor;
using MelriNor.Data;
using DateTime = System.DateTime;
using Direction = CommonTypes.Clauses.Direction;
using Files = CommonTypes.Entities.File;

#endregion

namespace Renterel.DataLayer.Tables.SQL
{
    public class FilesystemSQL : Filesystem
    {
        // Update a file in the database, will split it up in chunks of 50KB
        protected const int ChunkSize = 50000;

        #region not supported

        /// <summary>
        /// Every override in this region throws NotImplementedException. The base table's generic
        /// insert, update, delete, query and ID-allocation paths therefore can't be used here;
        /// files are handled only through the path-based methods further down.
        /// </summary>
        internal override string UndeleteCommand(IntCollection ids)
        {
            throw new NotImplementedException("Action not supported");
        }

        internal override string FlagDeleteCommand(IntCollection ids)
        {
            throw new NotImplementedException("Action not supported");
        }

        internal override string PurgeCommand()
        {
            throw new NotImplementedException("Action not supported");
        }

        internal override string DeleteCommand(IntCollection ids)
        {
            throw new NotImplementedException("Action not supported");
        }

        internal override string UpdateCommand(BaseEntity item, bool keepCM)
        {
            throw new NotImplementedException("Action not supported");
        }

        internal override string InsertCommand(BaseEntity item, bool keepCM)
        {
            throw new NotImplementedException("Action not supported");
        }

        internal override int AllocateRows(string tableName, int rowsToAllocate)
        {
            throw new NotImplementedException("Action not supported");
        }

        protected override DeleteResult Delete(IntCollection ids)
        {
            throw new NotImplementedException("Action not supported");
        }

        public override DeleteResult Delete(int id)
        {
            throw new NotImplementedException("Action not supported");
        }

        public override DeleteResult FlagDelete(IntCollection ids, DeletedBy deletedBy)
        {
            throw new NotImplementedException("Action not supported");
        }

        public override DeleteResult FlagDelete(int id, DeletedBy deletedBy)
        {
            throw new NotImplementedException("Action not supported");
        }

        protected override QueryProcessor GetClauseProcessor()
        {
            throw new NotImplementedException("Action not supported");
        }

        protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
        {
            throw new NotImplementedException("Action not supported");
        }


        #endregion

        public FilesystemSQL(Database db) : base(db)
        {
        }

        // Update a file in the database, will split it up in chunks of 50KB
        public override void Save(string file, byte[] data, DateTime modified)
        {
            // GetCreated is called here, before the overload below runs Delete(file) on the same
            // path. If its result has no value, the overload stamps the current UTC time instead.
            DateTime? added = GetCreated(file);
            Save(file, data, modified, added);
        }

        public override void Save(string file, byte[] data, DateTime modified, DateTime? created)
        {
            // Delete(file) runs before any chunk is inserted. Load sums [length] over every row
            // with this directory and name, so chunk rows that remained for the path would be
            // added into the result.
            Delete(file);
            // Ceiling division. Example: 120000 bytes gives (120000 + 49999) / 50000 = 3 chunks of
            // 50000, 50000 and 20000 bytes. Empty data gives 0 chunks and no rows, and Load then
            // returns null.
            int numOfChunks = ((data.Length + ChunkSize - 1)/ChunkSize);

            // One buffer is reused for every chunk and sent whole as @data. The last chunk's blob
            // still holds leftover bytes after its read count, and Load copies only [length] bytes
            // from each row.
            byte[] bytes = new byte[ChunkSize];
            MemoryStream stream = new MemoryStream(data);

            string created_date;
            // The created and modified literals are the same for every chunk. GetFiles groups on
            // both columns, so all chunks of one save come back as a single file.
            if (created.HasValue)
            {
                created_date = Database.EscapeString(Conversions.ToXmlDate(created.Value));
            }
            else
            {
                created_date = Database.EscapeString(Conversions.ToXmlDate(DateTime.UtcNow));
            }

            for (int i = 0; i < numOfChunks; i++)
            {
                List<DbParameter> parameters = new List<DbParameter>();

                // MemoryStream.Read returns a full ChunkSize for every chunk except possibly the
                // last. That count is stored in [length].
                int read = stream.Read(bytes, 0, ChunkSize);

                // npart counts from 1 and nparts is the total chunk count. Load reassembles the
                // file by ordering on npart.
                String command = "INSERT INTO [files] ([directory], [filename], " +
                                 "[created], [modified], [data], [npart], [nparts], [length]) VALUES (" +
                                 Database.EscapeString(GetDirPart(file)) + ", " +
                                 Database.EscapeString(GetFilePart(file)) + ", " +
                                 created_date + ", " +
                                 Database.EscapeString(Conversions.ToXmlDate(modified)) + ", @data, " +
                                 (i + 1) + ", " +
                                 numOfChunks + ", " +
                                 read +
                                 ")";

                SqlParameter blob = new SqlParameter("@data", bytes);
                parameters.Add(blob);

                Database.ExecuteNonQuerySql(command, parameters);
            }

            stream.Close();
            stream.Dispose();
        }

        /// <summary>
        /// Makes two passes: a SUM of [length] to size the result array, then a reader over the
        /// chunks in npart order that copies each one into place.
        /// </summary>
        public override byte[] Load(string file)
        {
            int length = 0;
            string lengthSql =
                "SELECT SUM ([length]) FROM [files] WHERE UPPER(" + "[directory])=UPPER(" +
                Database.EscapeString(GetDirPart(file)) + ") AND UPPER([filename])=UPPER(" +
                Database.EscapeString(GetFilePart(file)) + ");";

            object tempLength = Database.ExecuteScalarSql(lengthSql);

            if (tempLength != null && tempLength != DBNull.Value)
            {
                length = Convert.ToInt32(tempLength, CultureInfo.InvariantCulture);
            }

            // A missing file and a file saved with no data both end up here. Either way Load
            // returns null rather than an empty array.
            if (length == 0)
            {
                return null;
            }

            byte[] result = new byte[length];

            SqlCommand command =
                new SqlCommand(
                    "SELECT [data],[length] FROM [files] WHERE UPPER([directory])=UPPER(" +
                    Database.EscapeString(GetDirPart(file)) + ") AND UPPER([filename])=UPPER(" +
                    Database.EscapeString(GetFilePart(file)) + ") ORDER BY [npart]");

            command.Connection = (SqlConnection) Database.DataAccess.Connection;

            using (SqlDataReader reader = command.ExecuteReader())
            {
                int offset = 0;
                while (reader.Read())
                {
                    // Copies exactly [length] bytes of each blob at the running offset. Example:
                    // chunks of 50000, 50000 and 20000 bytes land at offsets 0, 50000 and 100000
                    // of a 120000-byte array.
                    int read = reader.GetInt32(1);
                    reader.GetBytes(0, 0, result, offset, read);
                    offset += read;
                }
            }

            return result;
        }


        /// <summary>
        /// A null directory lists files from every directory. Otherwise the directory match is
        /// case-insensitive. Grouping adds up the chunk lengths into one entry per file, and rows
        /// with differing created or modified values would show up as separate entries.
        /// </summary>
        public override FileCollection GetFiles(string directory)
        {
            FileCollection files = new FileCollection();

            string cmd;
            if (directory == null)
            {
                cmd = "SELECT [directory], [filename], SUM([length]) AS [length], " +
                      "[created], [modified] FROM [files] " +
                      "GROUP BY [filename],[directory],[created],[modified] ORDER BY UPPER([filename])";
            }
            else
            {
                cmd = "SELECT [directory], [filename], SUM([length]) AS [length], " +
                      "[created], [modified] FROM [files] " +
                      "WHERE UPPER([directory])=UPPER(" + Database.EscapeString(directory) + 
                      ") GROUP BY [filename],[directory],[created],[modified] ORDER BY UPPER([filename])";
            }

            DataSet ds = Database.ExecuteSql(cmd);

            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        CommonTypes.Entities.File item = new CommonTypes.Entities.File();
                        // Directory and name are trimmed on both ends. NULL becomes null.
                        item.Directory = row["directory"] != DBNull.Value
                                             ? row["directory"].ToString().Trim()
                                             : null;
                        item.Name = row["filename"] != DBNull.Value ? row["filename"].ToString().Trim() : null;
                        // A file spans several rows and has no single row ID, so ID is set to 0.
                        item.ID = 0;
                        item.Length = row["length"] != DBNull.Value
                                          ? Convert.ToInt32(row["length"], CultureInfo.InvariantCulture)
                                          : 0;
                        // NULL created or modified values are replaced with 1 January 2000.
                        item.Created = new CommonTypes.Entities.DateTime(row["created"] != DBNull.Value
                                           ? (DateTime) row["created"]
                                           : new DateTime(2000, 1, 1));
                        item.Modified = new CommonTypes.Entities.DateTime(row["modified"] != DBNull.Value
                                            ? (DateTime) row["modified"]
                                            : new DateTime(2000, 1, 1));

                        files.Add(item);
                    }
                }
                ds.Dispose();
            }

            return files;
        }

        public override StringCollection GetDirectories()
        {
            // Get a list of all the directories, without duplicates
            UniqueStringCollection directories = new UniqueStringCollection();

            // As "text" datatypes don't support "distinct, we need to group by. But we still need the "distinct" functions
            // because "administratie" has duplicates 
            DataSet ds =
                Database.ExecuteSql(
                    "SELECT [directory],upper(directory) FROM [files] WHERE [directory] <>'' group by upper(directory),directory ORDER BY UPPER([directory])");

            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        // row[0] is the directory exactly as stored, trimmed. The upper-cased
                        // second column is not read.
                        directories.Add(row[0].ToString().Trim());
                    }
                }
                ds.Dispose();
            }

            return directories;
        }
    }
}
