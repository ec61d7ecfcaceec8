namespace Renterel.DataLayer.Tables {
    
    
    /// <summary>This class wraps functionality of the rapport table.</summary>
    public abstract class RapportTableBase : Renterel.DataLayer.Tables.AdministratieTable {
        
        /// <summary>Abstract methode, implemented in the descending classes. Selects all records, no encryption used, what so ever. Only used on administratieDatabase</summary>
        /// <returns>Returns a raw datatable with all the records from the database.</returns>
        public abstract Renterel.DataLayer.RawTable SelectAllRaw();
        
        /// <summary>Abstract methode, implemented in the descending classes. Selects based on a query.</summary>
        /// <param name="q">The query that will be used to search for data.</param>
        /// <param name="count">The number of records to return, 0 = no limit.</param>
        /// <returns>A collection of objects that match the datarows returned.</returns>
        public abstract CommonTypes.Entities.RapportCollection Select(CommonTypes.Clauses.Query q, int count);
        
        /// <summary>Selects based on a query, without a limit.</summary>
        /// <param name="q">The query that will be used to search for data.</param>
        /// <returns>A collection of objects that match the datarows returned.</returns>
        public virtual CommonTypes.Entities.RapportCollection Select(CommonTypes.Clauses.Query q) {
            // A count of 0 means no limit, so this overload returns every matching record.
            return this.Select(q, 0);
        }
        
        /// <summary>Abstract methode, implemented in the descending classes. Selects based on id's.</summary>
        /// <param name="q">The query that will be used to search for id's.</param>
        /// <param name="count">The number of records to search, 0 = no limit.</param>
        /// <returns>A collection of objects that match the datarows returned.</returns>
        public abstract CommonTypes.Entities.HierarchicalBaseEntityCollection SelectID(CommonTypes.Clauses.Query q, int count);
        
        /// <summary>Selects one record based on id.</summary>
        /// <param name="id">The id of the record if it is not 0.</param>
        /// <param name="deleted">If true, the query will also return records that are deleted (placed in the recycle bin like).</param>
        /// <returns>An object with all the proporties specified by the record in datatable.</returns>
        public virtual CommonTypes.Entities.Rapport Select(int id, bool deleted) {
            // The lookup goes through the id-collection overload, so the deleted flag is applied
            // by the derived class.
            CommonTypes.Entities.RapportCollection coll = this.Select(new MelriNor.Data.IntCollection(id), deleted);
            // An unknown id, or a deleted record when deleted is false, gives null; callers must
            // check for null.
            if ((coll.Count > 0)) {
                return coll[0];
            }
            else {
                return null;
            }
        }
        
        /// <summary>Abstract methode, implemented in the descending classes. Selects one or more records based on an id collection.</summary>
        /// <param name="ids">An Int collection containing all the ids for which records needs to be selected.</param>
        /// <param name="deleted">If true, the query will also return records that are deleted (placed in the recycle bin like).</param>
        /// <returns>An object with all the proporties specified by the record in datatable.</returns>
        public abstract CommonTypes.Entities.RapportCollection Select(MelriNor.Data.IntCollection ids, bool deleted);
        
        /// <summary>This method creates a RapportCollection out of a datatable.</summary>
        /// <param name="dt">The DataTable containing the data from which the RapportCollection will be created.</param>
        /// <returns>A RapportCollection object that contains all the records from the datatable.</returns>
        internal CommonTypes.Entities.RapportCollection DataTableToCollection(System.Data.DataTable dt) {
            CommonTypes.Entities.RapportCollection items = new CommonTypes.Entities.RapportCollection();
            foreach (System.Data.DataRow dr in dt.Rows) {
                items.Add(this.GetEntity(dr, new CommonTypes.Entities.Rapport()));
            }
            return items;
        }
        
        /// <summary>This method creates a Rapport object out of a database.</summary>
        /// <param name="dr">The DataRow containing the data that will be used to create the Rapport object.</param>
        /// <returns>A fully initialized Rapport object.</returns>
        internal CommonTypes.Entities.Rapport GetEntity(System.Data.DataRow dr) {
            CommonTypes.Entities.Rapport item = new CommonTypes.Entities.Rapport();
            this.GetEntity(dr, item);
            return item;
        }
        
        /// <summary>Used to insert a record into the database.</summary>
        /// <param name="item">The object that will be used to set the proporties of the record.</param>
        /// <param name="keepCM">Do not overwrite the CM information, used when fixing data.</param>
        /// <returns>The result of the operation as a TransactionResult object. If successfull, the ID will be returned to.</returns>
        public CommonTypes.Data.TransactionResult Insert(CommonTypes.Entities.Rapport item, bool keepCM) {
            // The table name passed here must match the rapport table.
            return this._Insert(item, "rapport", keepCM);
        }
        
        /// <summary>Used to insert a record into the database in a bulkinsert.</summary>
        /// <param name="items">The object that will be used to set the proporties of the record.</param>
        /// <param name="keepCM">Do not overwrite the CM information, used when fixing data.</param>
        /// <returns>The result of the operation as a TransactionResult object.</returns>
        public virtual CommonTypes.Data.TransactionResult Insert(CommonTypes.Entities.RapportCollection items, bool keepCM) {
            return this._Insert(items, "rapport", keepCM);
        }
        
        /// <summary>Used to update the proporties of a record that equals the object.</summary>
        /// <param name="item">The object that will be used to update the proporties of the record.</param>
        /// <param name="keepCM">Do not overwrite the CM information, used when fixing data.</param>
        /// <returns>The result of the operation as a TransactionResult object.</returns>
        public CommonTypes.Data.TransactionResult Update(CommonTypes.Entities.Rapport item, bool keepCM) {
            return this._Update(item, keepCM);
        }
        
        /// <summary>Used to update a bulk of rows.</summary>
        /// <param name="items">The objects that will be used to update the proporties of the records.</param>
        /// <param name="keepCM">Do not overwrite the CM information, used when fixing data.</param>
        /// <returns>The result of the operation as a TransactionResult object.</returns>
        public virtual CommonTypes.Data.TransactionResult Update(CommonTypes.Entities.RapportCollection items, bool keepCM) {
            return this._Update(items, keepCM);
        }
        
        /// <summary>This method selects all the rows from the table without any clauses.</summary>
        /// <returns>A QueryCollection with all the data in it.</returns>
        public virtual CommonTypes.Entities.RapportCollection SelectAll() {
            CommonTypes.Entities.RapportCollection items = new CommonTypes.Entities.RapportCollection();
            // This reads every row ordered by code, including deleted rows, because no deleted
            // filter is applied.
            System.Data.DataSet ds = this.Database.ExecuteSql("SELECT * FROM [rapport] ORDER BY code");
            if ((ds != null)) {
                if ((ds.Tables.Count > 0)) {
                    foreach (System.Data.DataRow dr in ds.Tables[0].Rows) {
                        items.Add(this.GetEntity(dr));
                    }
                }
                // The DataSet is disposed only when it is not null. A null result gives an empty
                // collection.
                ds.Dispose();
            }
            return items;
        }
        
        /// <summary>Abstract methode, implemented in the descending classes. Selects all the records that are part of a report.</summary>
        public abstract CommonTypes.Entities.RapportLinkCollection SelectLinkedItems(int rapportId);
        
        /// <summary>Abstract methode, implemented in the descending classes. Saves all the B36s and SubRapporten in to the given report.</summary>
        public abstract void SetLinkedItems(int rapportId, System.Collections.Generic.List<CommonTypes.Entities.B36> kaarten, System.Collections.Generic.List<CommonTypes.Entities.B36> rapporten);
        
        /// <summary>Abstract methode, implemented in the descending classes. Saves all the B36s and SubRapporten in to the given report.</summary>
        public abstract void SetLinkedItems(int rapportId, CommonTypes.Entities.RapportLinkCollection links);
        
        /// <summary>This method deletes the report but not the rekeningkaarten. Make sure you run cleanup after removing the report.</summary>
        public void DeleteRapportOnly() {
            // Every link except type 1 is removed, and that covers all reports, not only one.
            this.Database.ExecuteNonQuerySql("delete from [rapportlink] where [type] <>1;");
            // This must run after the link delete. Any report that is no longer referenced as a
            // rapportid in rapportlink is then removed, including reports that kept type 1 links
            // for no other reason.
            this.Database.ExecuteNonQuerySql("delete from rapport where id not in (select rapportid from rapportlink);");
        }
        
        /// <summary>This method removes all reportlink entries (of certain type) that use the codes as argument (one entry is equal to one code).</summary>
        /// <param name="codes">The codes that must be deleted.</param>
        /// <param name="type">The type that must be deleted.</param>
        public void RemoveLink(CommonTypes.Entities.B36Collection codes, int type) {
            // An empty collection returns early, because "IN ()" would be invalid SQL.
            if ((codes.Count == 0)) {
                return;
            }
            else {
                // The codes are inserted through codes.Values exactly as that property formats
                // them.
                this.Database.ExecuteNonQuerySql(("DELETE FROM [rapportlink] where [type]=" + (type + (" AND [code] IN (" + (codes.Values + ");")))));
            }
        }
        
        /// <summary>Abstract methode, implemented in the descending classes. This method selects the report ids that have broken links.</summary>
        public abstract MelriNor.Data.IntCollection RapportForLinkedItem(CommonTypes.Entities.B36 code, int itemType);
        
        /// <summary>Abstract methode, implemented in the descending classes. Selects the recordsids of all records in the rapportlink table that does not have a rekeningkaart or rapport anymore.</summary>
        public abstract void CleanupLinkTable();
        
        /// <summary>Selects all the rapportids for that have a linked item that does not exist.</summary>
        public MelriNor.Data.IntCollection GetRapIDsWithMissingLink() {
            // A unique collection is used, so a report with several broken links is listed only
            // once.
            MelriNor.Data.UniqueIntCollection items = new MelriNor.Data.UniqueIntCollection();
            // Type 1 links point at rekeningschema codes. The ones returned here are links whose
            // code no longer exists there.
            System.Data.DataSet ds = this.Database.ExecuteSql("select rapportid from rapportlink where code not in (select code from rekeningschema) and type=1");
            if ((ds != null)) {
                if ((ds.Tables.Count > 0)) {
                    foreach (System.Data.DataRow dr in ds.Tables[0].Rows) {
                        // A NULL rapportid is skipped, so Convert.ToInt32 is not called on DBNull.
                        if ((dr[0] != System.DBNull.Value)) {
                            items.Add(System.Convert.ToInt32(dr[0]));
                        }
                    }
                }
                ds.Dispose();
            }
            // Type 0 links point at other reports. The ones returned here are links whose target
            // report code no longer exists.
            ds = this.Database.ExecuteSql("select rapportid from rapportlink where code not in (select code from rapport) and type=0");
            if ((ds != null)) {
                if ((ds.Tables.Count > 0)) {
                    foreach (System.Data.DataRow dr in ds.Tables[0].Rows) {
                        if ((dr[0] != System.DBNull.Value)) {
                            items.Add(System.Convert.ToInt32(dr[0]));
                        }
                    }
                }
                ds.Dispose();
            }
            return items;
        }
        
        /// <summary>Abstract methode, implemented in the descending classes. Used in SelectAll to select all the records from a database and truncate the specific logging table.</summary>
        public abstract void TruncateTable();
        
        /// <summary>Abstract methode, implemented in the descending classes. Used to convert an object in an hashtable that will be used in an insert or update query.</summary>
        /// <param name="actualItem">The object that will be used to convert to an hashtable.</param>
        /// <param name="insert">Specified wether there is a insert required, if not a update is required.</param>
        /// <param name="keepCM">Do not overwrite the CM information, used when fixing data.</param>
        /// <returns>An hashtable containing all the data that will be used in an insert or update.</returns>
        protected abstract System.Collections.Generic.Dictionary<string, string> InsertUpdateValues(CommonTypes.Entities.Rapport actualItem, bool insert, bool keepCM);
        
        /// <summary>Constructor, sets the database.</summary>
        /// <param name="database">The database in which the table rapport resides.</param>
        protected RapportTableBase(Administratie database) : 
                base(database) {
        }
    }
}
