/*
 * Stores files as rows in a [files] table, keyed by directory and filename and split from
 * backslash paths. GetDirPart and GetFilePart perform that split for every lookup, delete and
 * rename. Each query compares both parts case-insensitively through UPPER. Saving, loading and
 * listing are abstract for subclasses. InsertAllRaw restores a raw dump by decoding each row and
 * calling the four-argument Save.
 */
using System;
using System.Collections.Generic;
using MelriNor;
using MelriNor.Data;
using CommonTypes.Entities;
using CommonTypes.Data;
using Renterel.DataLayer.Tables;
using DateTime = System.DateTime;

namespace Renterel.DataLayer.Tables
{
    public abstract class Filesystem
        : DatabaseTable
    {
        #region Abstract
        /// <summary>
        /// Subclasses implement persistence. The second overload also carries an optional creation
        /// time and is the one InsertAllRaw uses.
        /// </summary>
        public abstract void Save(string file, byte[] data, DateTime modified);
        public abstract void Save(string file, byte[] data, DateTime modified, DateTime? created);
        #endregion

        #region Construction
        protected Filesystem(Database db)
            : base(db)
        {
        }
        #endregion

        #region Specific
        /// <summary>
        /// Returns the trimmed text before the last backslash. A path with no backslash, or with
        /// one only at index 0, gives "". For example, "docs\\a.txt" gives "docs", and "\\a.txt"
        /// gives "".
        /// </summary>
        protected static string GetDirPart(string fileName)
        {
            int backSlashPos = fileName.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase);
            if (backSlashPos > 0)
            {
                return fileName.Substring(0, backSlashPos).Trim();
            }
            return "";
        }
        /// <summary>
        /// Returns the trimmed text after the last backslash, or the whole name untrimmed when
        /// there is none. For example, "docs\\a.txt" gives "a.txt".
        /// </summary>
        protected static string GetFilePart(string fileName)
        {
            int backSlashPos = fileName.LastIndexOf("\\", StringComparison.OrdinalIgnoreCase);
            if (backSlashPos >= 0)
            {
                return fileName.Substring(backSlashPos + 1).Trim();
            }
            return fileName;
        }
        #endregion

        #region Delete
        /// <summary>
        /// Matches directory and filename case-insensitively, so "DOCS\\A.TXT" deletes the row
        /// stored as "docs\\a.txt".
        /// </summary>
        public void Delete(string file)
        {
            Database.ExecuteSql("DELETE FROM [files] WHERE UPPER([directory])=UPPER(" + Database.EscapeString(GetDirPart(file)) + ") AND UPPER([filename])=UPPER(" + Database.EscapeString(GetFilePart(file)) + ");");
        }
        #endregion

        #region Rename
        /// <summary>
        /// Moves the row by rewriting both its filename and its directory. Every row whose old
        /// parts match case-insensitively is updated.
        /// </summary>
        public void Rename(string oldName, string newName)
        {
            Database.ExecuteNonQuerySql("UPDATE [files] SET [filename]=" + Database.EscapeString(GetFilePart(newName)) +
                ",[directory]=" + Database.EscapeString(GetDirPart(newName)) +
                " WHERE UPPER([filename])=UPPER(" + Database.EscapeString(GetFilePart(oldName)) +
                ") AND UPPER([directory])=UPPER(" + Database.EscapeString(GetDirPart(oldName)) +
                ");");
        }
        #endregion

        #region Get Created
        /// <summary>
        /// Returns null when no row matches or [created] is NULL. If several rows match, the last
        /// non-null value read wins.
        /// </summary>
        protected System.Nullable<DateTime> GetCreated(string file)
        {
            System.Nullable<DateTime> result = null;
            System.Data.DataSet ds = Database.ExecuteSql(@"SELECT [created] FROM [files] WHERE UPPER([directory])=UPPER(" + Database.EscapeString(GetDirPart(file)) + @") AND UPPER([filename])=UPPER(" + Database.EscapeString(GetFilePart(file)) + ");");
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                    {
                        object o = dr[0];
                        if (o != System.DBNull.Value)
                        {
                            result = (DateTime)o;
                        }
                    }
                }
                ds.Dispose();
            }
            return result;
        }
        #endregion

        #region Get LastModified
        /// <summary>
        /// Falls back to the current UTC time when no row or no value is found, so a missing file
        /// reads as just modified.
        /// </summary>
        public DateTime GetModified(string file)
        {
            DateTime result = DateTime.UtcNow;
            System.Data.DataSet ds = Database.ExecuteSql(@"SELECT [modified] FROM [files] WHERE UPPER([directory])=UPPER(" + Database.EscapeString(GetDirPart(file)) + @") AND UPPER([filename])=UPPER(" + Database.EscapeString(GetFilePart(file)) + ");");
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                    {
                        object o = dr[0];
                        if (o != System.DBNull.Value)
                        {
                            result = (DateTime)o;
                        }
                    }
                }
                ds.Dispose();
            }
            return result;
        }
        #endregion

        #region FileExists
        /// <summary>
        /// True as soon as at least one matching row comes back. A null DataSet or an empty result
        /// gives false.
        /// </summary>
        public bool FileExists(string file)
        {
            bool result = false;
            System.Data.DataSet ds = Database.ExecuteSql(@"SELECT [filename] FROM [files] WHERE UPPER([directory])=UPPER(" + Database.EscapeString(GetDirPart(file)) + @") AND UPPER([filename])=UPPER(" + Database.EscapeString(GetFilePart(file)) + ")");
            if (ds != null)
            {
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    result = true;
                }
                ds.Dispose();
            }
            return result;
        }
        #endregion

        #region GetFiles
        public abstract FileCollection GetFiles(string directory);
        #endregion

        #region Load
        public abstract byte[] Load(string file);
        #endregion

        #region GetDirectories
        public abstract StringCollection GetDirectories();
        #endregion

        #region ToDb
        /// <summary>
        /// Base version always returns null. Subclasses can override it to format values for SQL.
        /// </summary>
        internal virtual string ToDBString(object o)
        {
            return null;
        }
        #endregion


        /// <summary>
        /// Truncates the table named by the parameter when requested, not the hard-coded files
        /// table. Each raw row is read as directory, filename, created, modified and base64 data,
        /// and the path is rebuilt with a backslash. An empty directory becomes "\\a.txt", which
        /// the helpers above split back into "" and "a.txt", because a backslash at index 0 yields
        /// an empty directory.
        /// </summary>
        public override void InsertAllRaw(RawTable rt, string table, bool truncate)
        {
            if (truncate) { Database.ExecuteSql("TRUNCATE TABLE [" + table + "];\r\n"); }

            foreach (List<object> Row in rt.Rows)
            {
                string Directory = Row[0].ToString().Trim();
                string Filename = Row[1].ToString().Trim();
                DateTime Created = Conversions.FromXmlDate(Row[2].ToString());
                DateTime Modified = Conversions.FromXmlDate(Row[3].ToString());
                byte[] Data = Convert.FromBase64String(Row[4].ToString());
                Save(Directory + @"\" + Filename, Data, Modified, Created);
            }
        }
    }
}
