namespace Renterel.DataLayer.Tables {
    
    
    /// <summary>This class wraps functionality of the DatabaseEvent table.</summary>
    public abstract class DatabaseEventTableBase : Renterel.DataLayer.Tables.AdministratieTable {
        
        /// <summary>Abstract methode, implemented in the descending classes. Selects all records, no encryption used, what so ever. Only used on administratieDatabase</summary>
        /// <returns>Returns a raw datatable with all the records from the database.</returns>
        public abstract Renterel.DataLayer.RawTable SelectAllRaw();
        
        /// <summary>Abstract methode, implemented in the descending classes. Selects based on a query.</summary>
        /// <param name="q">The query that will be used to search for data.</param>
        /// <param name="count">The number of records to return, 0 = no limit.</param>
        /// <returns>A collection of objects that match the datarows returned.</returns>
        public abstract CommonTypes.Entities.DatabaseEventCollection Select(CommonTypes.Clauses.Query q, int count);
        
        /// <summary>Selects based on a query, without a limit.</summary>
        /// <param name="q">The query that will be used to search for data.</param>
        /// <returns>A collection of objects that match the datarows returned.</returns>
        public virtual CommonTypes.Entities.DatabaseEventCollection Select(CommonTypes.Clauses.Query q) {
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
        public virtual CommonTypes.Entities.DatabaseEvent Select(int id, bool deleted) {
            // The lookup goes through the id-collection overload, so the deleted flag is applied
            // by the derived class in the same way as for a multi-id select.
            CommonTypes.Entities.DatabaseEventCollection coll = this.Select(new MelriNor.Data.IntCollection(id), deleted);
            // An unknown id, or a deleted record when deleted is false, gives an empty collection
            // and therefore null; callers must check for null.
            if ((coll.Count > 0)) {
                // Only the first row is used; any further rows with the same id are ignored.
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
        public abstract CommonTypes.Entities.DatabaseEventCollection Select(MelriNor.Data.IntCollection ids, bool deleted);
        
        /// <summary>This method creates a DatabaseEventCollection out of a datatable.</summary>
        /// <param name="dt">The DataTable containing the data from which the DatabaseEventCollection will be created.</param>
        /// <returns>A DatabaseEventCollection object that contains all the records from the datatable.</returns>
        internal CommonTypes.Entities.DatabaseEventCollection DataTableToCollection(System.Data.DataTable dt) {
            // An empty DataTable gives an empty collection, never null.
            CommonTypes.Entities.DatabaseEventCollection items = new CommonTypes.Entities.DatabaseEventCollection();
            foreach (System.Data.DataRow dr in dt.Rows) {
                // Each row is filled into a fresh entity, so rows never share an instance.
                items.Add(this.GetEntity(dr, new CommonTypes.Entities.DatabaseEvent()));
            }
            return items;
        }
        
        /// <summary>This method creates a DatabaseEvent object out of a database.</summary>
        /// <param name="dr">The DataRow containing the data that will be used to create the DatabaseEvent object.</param>
        /// <returns>A fully initialized DatabaseEvent object.</returns>
        internal CommonTypes.Entities.DatabaseEvent GetEntity(System.Data.DataRow dr) {
            // Same mapping as DataTableToCollection, but for a single row.
            CommonTypes.Entities.DatabaseEvent item = new CommonTypes.Entities.DatabaseEvent();
            this.GetEntity(dr, item);
            return item;
        }
        
        /// <summary>Used to insert a record into the database.</summary>
        /// <param name="item">The object that will be used to set the proporties of the record.</param>
        /// <param name="keepCM">Do not overwrite the CM information, used when fixing data.</param>
        /// <returns>The result of the operation as a TransactionResult object. If successfull, the ID will be returned to.</returns>
        public CommonTypes.Data.TransactionResult Insert(CommonTypes.Entities.DatabaseEvent item, bool keepCM) {
            // The table name is written with this exact casing, "DatabaseEvent", unlike the
            // lower-case names used by the other tables.
            return this._Insert(item, "DatabaseEvent", keepCM);
        }
        
        /// <summary>Used to insert a record into the database in a bulkinsert.</summary>
        /// <param name="items">The object that will be used to set the proporties of the record.</param>
        /// <param name="keepCM">Do not overwrite the CM information, used when fixing data.</param>
        /// <returns>The result of the operation as a TransactionResult object.</returns>
        public virtual CommonTypes.Data.TransactionResult Insert(CommonTypes.Entities.DatabaseEventCollection items, bool keepCM) {
            // Uses the same table name as the single-record insert, so both paths write to the
            // same table.
            return this._Insert(items, "DatabaseEvent", keepCM);
        }
        
        /// <summary>Used to update the proporties of a record that equals the object.</summary>
        /// <param name="item">The object that will be used to update the proporties of the record.</param>
        /// <param name="keepCM">Do not overwrite the CM information, used when fixing data.</param>
        /// <returns>The result of the operation as a TransactionResult object.</returns>
        public CommonTypes.Data.TransactionResult Update(CommonTypes.Entities.DatabaseEvent item, bool keepCM) {
            // No table name is passed, so the shared update code must locate the record from the
            // item alone.
            return this._Update(item, keepCM);
        }
        
        /// <summary>Used to update a bulk of rows.</summary>
        /// <param name="items">The objects that will be used to update the proporties of the records.</param>
        /// <param name="keepCM">Do not overwrite the CM information, used when fixing data.</param>
        /// <returns>The result of the operation as a TransactionResult object.</returns>
        public virtual CommonTypes.Data.TransactionResult Update(CommonTypes.Entities.DatabaseEventCollection items, bool keepCM) {
            return this._Update(items, keepCM);
        }
        
        /// <summary>Abstract methode, implemented in the descending classes. Used in SelectAll to select all the records from a database and truncate the specific logging table.</summary>
        public abstract void TruncateTable();
        
        /// <summary>Abstract methode, implemented in the descending classes. Used to convert an object in an hashtable that will be used in an insert or update query.</summary>
        /// <param name="actualItem">The object that will be used to convert to an hashtable.</param>
        /// <param name="insert">Specified wether there is a insert required, if not a update is required.</param>
        /// <param name="keepCM">Do not overwrite the CM information, used when fixing data.</param>
        /// <returns>An hashtable containing all the data that will be used in an insert or update.</returns>
        protected abstract System.Collections.Generic.Dictionary<string, string> InsertUpdateValues(CommonTypes.Entities.DatabaseEvent actualItem, bool insert, bool keepCM);
        
        /// <summary>Constructor, sets the database.</summary>
        /// <param name="database">The database in which the table DatabaseEvent resides.</param>
        protected DatabaseEventTableBase(Administratie database) : 
                base(database) {
        }
    }
}
