namespace Renterel.DataLayer.Tables {
    
    
    /// <summary>This class wraps functionality of the mutatie table.</summary>
    public abstract class MutatieTableBase : Renterel.DataLayer.Tables.AdministratieTable {
        
        /// <summary>Abstract methode, implemented in the descending classes. Selects all records, no encryption used, what so ever. Only used on administratieDatabase</summary>
        /// <returns>Returns a raw datatable with all the records from the database.</returns>
        public abstract Renterel.DataLayer.RawTable SelectAllRaw();
        
        /// <summary>Abstract methode, implemented in the descending classes. Selects based on a query.</summary>
        /// <param name="q">The query that will be used to search for data.</param>
        /// <param name="count">The number of records to return, 0 = no limit.</param>
        /// <returns>A collection of objects that match the datarows returned.</returns>
        public abstract CommonTypes.Entities.MutatieCollection Select(CommonTypes.Clauses.Query q, int count);
        
        /// <summary>Selects based on a query, without a limit.</summary>
        /// <param name="q">The query that will be used to search for data.</param>
        /// <returns>A collection of objects that match the datarows returned.</returns>
        public virtual CommonTypes.Entities.MutatieCollection Select(CommonTypes.Clauses.Query q) {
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
        public virtual CommonTypes.Entities.Mutatie Select(int id, bool deleted) {
            // The lookup goes through the id-collection overload, so the deleted flag is applied
            // by the derived class.
            CommonTypes.Entities.MutatieCollection coll = this.Select(new MelriNor.Data.IntCollection(id), deleted);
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
        public abstract CommonTypes.Entities.MutatieCollection Select(MelriNor.Data.IntCollection ids, bool deleted);
        
        /// <summary>This method creates a MutatieCollection out of a datatable.</summary>
        /// <param name="dt">The DataTable containing the data from which the MutatieCollection will be created.</param>
        /// <returns>A MutatieCollection object that contains all the records from the datatable.</returns>
        internal CommonTypes.Entities.MutatieCollection DataTableToCollection(System.Data.DataTable dt) {
            // An empty DataTable gives an empty collection, never null.
            CommonTypes.Entities.MutatieCollection items = new CommonTypes.Entities.MutatieCollection();
            foreach (System.Data.DataRow dr in dt.Rows) {
                // Each row is filled into a fresh entity. Rows that hold only some columns, as in
                // GetAllBedragBTW, depend on the two-argument GetEntity tolerating the missing
                // columns.
                items.Add(this.GetEntity(dr, new CommonTypes.Entities.Mutatie()));
            }
            return items;
        }
        
        /// <summary>This method creates a Mutatie object out of a database.</summary>
        /// <param name="dr">The DataRow containing the data that will be used to create the Mutatie object.</param>
        /// <returns>A fully initialized Mutatie object.</returns>
        internal CommonTypes.Entities.Mutatie GetEntity(System.Data.DataRow dr) {
            // Same mapping as DataTableToCollection, but for a single row.
            CommonTypes.Entities.Mutatie item = new CommonTypes.Entities.Mutatie();
            this.GetEntity(dr, item);
            return item;
        }
        
        /// <summary>Used to insert a record into the database.</summary>
        /// <param name="item">The object that will be used to set the proporties of the record.</param>
        /// <param name="keepCM">Do not overwrite the CM information, used when fixing data.</param>
        /// <returns>The result of the operation as a TransactionResult object. If successfull, the ID will be returned to.</returns>
        public CommonTypes.Data.TransactionResult Insert(CommonTypes.Entities.Mutatie item, bool keepCM) {
            // The table name passed here must match the mutatie table.
            return this._Insert(item, "mutatie", keepCM);
        }
        
        /// <summary>Used to insert a record into the database in a bulkinsert.</summary>
        /// <param name="items">The object that will be used to set the proporties of the record.</param>
        /// <param name="keepCM">Do not overwrite the CM information, used when fixing data.</param>
        /// <returns>The result of the operation as a TransactionResult object.</returns>
        public virtual CommonTypes.Data.TransactionResult Insert(CommonTypes.Entities.MutatieCollection items, bool keepCM) {
            return this._Insert(items, "mutatie", keepCM);
        }
        
        /// <summary>Used to update the proporties of a record that equals the object.</summary>
        /// <param name="item">The object that will be used to update the proporties of the record.</param>
        /// <param name="keepCM">Do not overwrite the CM information, used when fixing data.</param>
        /// <returns>The result of the operation as a TransactionResult object.</returns>
        public CommonTypes.Data.TransactionResult Update(CommonTypes.Entities.Mutatie item, bool keepCM) {
            return this._Update(item, keepCM);
        }
        
        /// <summary>Used to update a bulk of rows.</summary>
        /// <param name="items">The objects that will be used to update the proporties of the records.</param>
        /// <param name="keepCM">Do not overwrite the CM information, used when fixing data.</param>
        /// <returns>The result of the operation as a TransactionResult object.</returns>
        public virtual CommonTypes.Data.TransactionResult Update(CommonTypes.Entities.MutatieCollection items, bool keepCM) {
            return this._Update(items, keepCM);
        }
        
        /// <summary>Marks the children of a mutation as deleted.</summary>
        /// <param name="id">The id of the parent mutation.</param>
        /// <param name="deletedBy">Who deleted the records.</param>
        public virtual void DeleteChildren(int id, CommonTypes.Data.DeletedBy deletedBy) {
            // A single id is wrapped in a collection, so a single-parent delete takes the same
            // path as a bulk delete.
            this.DeleteChildren(new MelriNor.Data.IntCollection(id), deletedBy);
        }
        
        /// <summary>Marks the children of the given mutations as deleted.</summary>
        /// <param name="ids">The ids of the parent mutations.</param>
        /// <param name="deletedBy">Who deleted the records.</param>
        public virtual void DeleteChildren(MelriNor.Data.IntCollection ids, CommonTypes.Data.DeletedBy deletedBy) {
            // An empty collection would produce "IN ()", which is invalid SQL, so nothing is
            // executed in that case.
            if ((ids.Count > 0)) {
                // This marks only direct children, not grandchildren, and only rows that are still
                // undeleted, so their earlier modified stamps are kept. The timestamp is taken in
                // UTC and escaped as a string literal.
                this.Database.ExecuteNonQuerySql(("Update [mutatie] SET deleted=1, [modified]=" + (Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)) + (" WHERE parentid IN (" + (ids.ToString() + ") AND deleted=0;")))));
            }
        }
        
        /// <summary>Returns the id of the mutation together with the ids of all its children.</summary>
        /// <param name="myId">The id of the mutation.</param>
        /// <param name="deleted">If true, deleted records are also used.</param>
        /// <returns>An integer collection of ids.</returns>
        public MelriNor.Data.IntCollection GetForbiddenIDs(int myId, bool deleted) {
            // The mutation's own id comes first, followed by all its descendants. Together they
            // are the ids that cannot become its new parent, because choosing one would create a
            // cycle.
            MelriNor.Data.IntCollection ids = new MelriNor.Data.IntCollection();
            ids.Add(myId);
            ids.Add(this.GetChildIDs(myId, deleted));
            return ids;
        }
        
        /// <summary>Returns the ids of all the (nested) children of a mutation.</summary>
        /// <param name="id">The id of the mutation.</param>
        /// <param name="deleted">If true, deleted records are also used.</param>
        /// <returns>An integer collection of ids.</returns>
        public MelriNor.Data.IntCollection GetChildIDs(int id, bool deleted) {
            MelriNor.Data.IntCollection ids = new MelriNor.Data.IntCollection();
            // If the starting mutation does not exist, or is deleted while deleted is false, the
            // result is an empty collection.
            CommonTypes.Entities.Mutatie mutatie = this.Select(id, deleted);
            if ((mutatie != null)) {
                CommonTypes.Clauses.Query q = new CommonTypes.Clauses.Query();
                q.Clauses.InnerClause.Add(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.ParentID, mutatie.ID, CommonTypes.Clauses.ClauseMatchType.Equals));
                // The children query always filters out deleted rows. The deleted flag only
                // affects whether the starting record itself is found.
                q.Clauses.InnerClause.Add(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.Deleted, 0, CommonTypes.Clauses.ClauseMatchType.Equals));
                foreach (CommonTypes.Entities.Mutatie child in this.Select(q)) {
                    ids.Add(child.ID);
                    // The method recurses once per child, with one query per level. If parent
                    // links ever form a cycle, the recursion never ends.
                    ids.Add(this.GetChildIDs(child.ID, deleted));
                }
            }
            return ids;
        }
        
        /// <summary>Selects the mutations that have no week number.</summary>
        /// <returns>A collection of mutations.</returns>
        public CommonTypes.Entities.MutatieCollection SelectNonWeeknum() {
            CommonTypes.Clauses.Query q = new CommonTypes.Clauses.Query();
            q.Clauses.InnerClause.Add(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.Deleted, 0, CommonTypes.Clauses.ClauseMatchType.Equals));
            // ListMatchOrNull matches both a week number of 0 and a NULL week number, so rows that
            // were never filled in are caught as well.
            q.Clauses.InnerClause.Add(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.Week, 0, CommonTypes.Clauses.ClauseMatchType.ListMatchOrNull));
            return this.Select(q);
        }
        
        /// <summary>Selects the mutations that have no month number.</summary>
        /// <returns>A collection of mutations.</returns>
        public CommonTypes.Entities.MutatieCollection SelectNonMaandnum() {
            CommonTypes.Clauses.Query q = new CommonTypes.Clauses.Query();
            q.Clauses.InnerClause.Add(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.Deleted, 0, CommonTypes.Clauses.ClauseMatchType.Equals));
            // A month number of 0 and a NULL month number both count as missing.
            q.Clauses.InnerClause.Add(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.Month, 0, CommonTypes.Clauses.ClauseMatchType.ListMatchOrNull));
            return this.Select(q);
        }
        
        /// <summary>This method return a new factuurnummer (highest raised), for a boekjaar.</summary>
        /// <returns>An integer value for the new factuurnummer.</returns>
        public int SelectMaxFactNr(int boekjaar) {
            // A deb number of 0 is passed through. How the derived class treats 0 is decided
            // there.
            return this.SelectMaxFactNr(boekjaar, 0);
        }
        
        /// <summary>Selects the id and guid of the mutations that match the query.</summary>
        /// <param name="q">The query that will be used to search for data.</param>
        /// <param name="count">The number of records to return, 0 = no limit.</param>
        /// <returns>A collection of mutations with only the id and guid set.</returns>
        public CommonTypes.Entities.MutatieCollection SelectIDGuid(CommonTypes.Clauses.Query q, int count) {
            CommonTypes.Entities.MutatieCollection items = new CommonTypes.Entities.MutatieCollection();
            // The search covers the mutatie table in normal mode. Only the id and guid columns are
            // selected, through the group fields below.
            SearchCommand command = this.Database.GetSearchCommand("[mutatie]", Mode.Normal, this.Database);
            command.Count = count;
            QueryProcessor processor = this.GetClauseProcessor();
            // These group fields must be set before processor.Init, which receives the command and
            // may rely on them being there.
            command.GroupFields.Add("id");
            command.GroupFields.Add("guid");
            processor.Init(command);
            // The query is applied after Init, so that its clauses are added to a command that has
            // already been prepared.
            processor.ProcessQuery(command, q);
            System.Data.DataSet ds = this.Database.ExecuteSql(command.GenerateSql());
            if ((ds != null)) {
                if ((ds.Tables.Count > 0)) {
                    foreach (System.Data.DataRow dr in ds.Tables[0].Rows) {
                        // The id is parsed with the invariant culture, so the result does not
                        // depend on the machine's locale.
                        CommonTypes.Entities.Mutatie mutatie = new CommonTypes.Entities.Mutatie(System.Convert.ToInt32(dr["id"], System.Globalization.CultureInfo.InvariantCulture));
                        mutatie.Guid = dr["guid"].ToString();
                        items.Add(mutatie);
                    }
                }
                ds.Dispose();
            }
            // An empty result is returned as a new empty collection, never null.
            if ((items.Count == 0)) {
                return new CommonTypes.Entities.MutatieCollection();
            }
            return items;
        }
        
        /// <summary>Sets the week number of the mutations based on their date.</summary>
        /// <param name="mutaties">The mutations to update.</param>
        public void SetWeeknummer(CommonTypes.Entities.MutatieCollection mutaties) {
            System.Collections.Generic.Dictionary<int, int> updates = new System.Collections.Generic.Dictionary<int, int>();
            foreach (CommonTypes.Entities.Mutatie mutatie in mutaties) {
                // Mutations without a date are skipped, so their week number stays unchanged.
                if ((mutatie.Datum != null)) {
                    // If the same ID appears twice in the input, Dictionary.Add throws an
                    // ArgumentException.
                    updates.Add(mutatie.ID, MelriNor.Misc.WeekNumber(mutatie.Datum.Value));
                }
            }
            this.ProcessWeeknumUpdates(updates);
        }
        
        /// <summary>Sets the month number of the mutations based on their date.</summary>
        /// <param name="mutaties">The mutations to update.</param>
        public void SetMaandummer(CommonTypes.Entities.MutatieCollection mutaties) {
            System.Collections.Generic.Dictionary<int, int> updates = new System.Collections.Generic.Dictionary<int, int>();
            foreach (CommonTypes.Entities.Mutatie mutatie in mutaties) {
                if ((mutatie.Datum != null)) {
                    // The month is taken from the date as 1 to 12, for example 14 March gives 3. A
                    // duplicate ID makes Add throw.
                    updates.Add(mutatie.ID, mutatie.Datum.Value.Month);
                }
            }
            this.ProcessMaandnumUpdates(updates);
        }
        
        /// <summary>Moves the given mutations to another boekjaar.</summary>
        /// <param name="ids">The ids of the mutations.</param>
        /// <param name="boekjaar">The new boekjaar.</param>
        public void WijzigBoekjaar(MelriNor.Data.IntCollection ids, int boekjaar) {
            // Because ids.ToString() is placed inside IN (...), an empty collection produces
            // invalid SQL. The boekjaar is an int, so it cannot carry quoting.
            this.Database.ExecuteNonQuerySql(("UPDATE [mutatie] SET [boekjaar]=" + (boekjaar.ToString() + (" WHERE [id] IN (" + (ids.ToString() + ");\r\n")))));
        }
        
        /// <summary>Sets the parent id of a mutation.</summary>
        /// <param name="mutatieId">The id of the mutation.</param>
        /// <param name="parentId">The new parent id.</param>
        public void UpdateParentId(int mutatieId, int parentId) {
            // Both values are ints, so the statement is built without any escaping. A parentId of
            // 0 matches the value ResetParentId uses for every row.
            this.Database.ExecuteNonQuerySql(("UPDATE [mutatie] SET [parentid]=" + (parentId.ToString() + (" WHERE [id] = " + (mutatieId.ToString() + ";\r\n")))));
        }
        
        /// <summary>Marks the given mutations as part of the opening balance.</summary>
        /// <param name="ids">The ids of the mutations.</param>
        public void SetOB(MelriNor.Data.IntCollection ids) {
            // The statement needs at least one id, because an empty collection produces "IN ()".
            this.Database.ExecuteNonQuerySql(("UPDATE [mutatie] SET [openingsbalans]=1 WHERE [id] IN (" + (ids.ToString() + ");\r\n")));
        }
        
        /// <summary>Removes the opening balance mark from the given mutations.</summary>
        /// <param name="ids">The ids of the mutations.</param>
        public void RemoveOB(MelriNor.Data.IntCollection ids) {
            // The statement needs at least one id, because an empty collection produces "IN ()".
            this.Database.ExecuteNonQuerySql(("UPDATE [mutatie] SET [openingsbalans]=0 WHERE [id] IN (" + (ids.ToString() + ");\r\n")));
        }
        
        /// <summary>Counts the mutations that are not deleted.</summary>
        /// <returns>The number of mutations, or -1 if it could not be determined.</returns>
        public int Count() {
            object result = this.Database.ExecuteScalarSql("select count(id) from mutatie where deleted=0");
            if ((result != null)) {
                // SQLite returns the count as a 64-bit integer, and this converts it to int.
                return System.Convert.ToInt32(result, System.Globalization.CultureInfo.InvariantCulture);
            }
            // The value -1 signals that no result came back. A real count is never negative.
            return -1;
        }
        
        /// <summary>Counts the mutations that are not deleted per boekjaar.</summary>
        /// <returns>A dictionary with key = boekjaar, value = number of mutations.</returns>
        public System.Collections.Generic.Dictionary<int, int> CountBoekjaar() {
            System.Collections.Generic.Dictionary<int, int> counts = new System.Collections.Generic.Dictionary<int, int>();
            System.Data.DataSet ds = this.Database.ExecuteSql("select count(id) as c,boekjaar from mutatie where deleted=0 group by boekjaar");
            if ((ds != null)) {
                if ((ds.Tables.Count > 0)) {
                    foreach (System.Data.DataRow dr in ds.Tables[0].Rows) {
                        int boekjaar;
                        int count;
                        object value = dr["boekjaar"];
                        // A NULL boekjaar is grouped under key 0.
                        boekjaar = ((value != System.DBNull.Value) ? System.Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture) : 0);
                        value = dr["c"];
                        count = ((value != System.DBNull.Value) ? System.Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture) : 0);
                        // Because the SQL already groups by boekjaar, keys are normally unique.
                        // The check stops Add from throwing if NULL and a stored 0 both map to key
                        // 0; in that case the first row wins.
                        if ((!counts.ContainsKey(boekjaar))) {
                            counts.Add(boekjaar, count);
                        }
                    }
                }
                ds.Dispose();
            }
            return counts;
        }
        
        /// <summary>Selects the id, bedrag and btw of all the mutations.</summary>
        /// <returns>A collection of mutations.</returns>
        public CommonTypes.Entities.MutatieCollection GetAllBedragBTW() {
            CommonTypes.Entities.MutatieCollection items = new CommonTypes.Entities.MutatieCollection();
            // This reads every row, deleted ones included. Only id, bedrag and btw are filled in;
            // all other properties stay at their defaults.
            System.Data.DataSet ds = this.Database.ExecuteSql("select id,bedrag,btw from mutatie");
            if ((ds != null)) {
                if ((ds.Tables.Count > 0)) {
                    items = this.DataTableToCollection(ds.Tables[0]);
                }
                ds.Dispose();
            }
            return items;
        }
        
        /// <summary>Updates the bedrag and btw of the given mutations.</summary>
        /// <param name="input">The mutations to update.</param>
        public void UpdateAllBedragBTW(CommonTypes.Entities.MutatieCollection input) {
            System.Text.StringBuilder sql = new System.Text.StringBuilder();
            foreach (CommonTypes.Entities.Mutatie mutatie in input) {
                // Bedrag and Btw must have values, because .Value throws on a null amount.
                // DecimalToString controls the decimal separator written into the SQL.
                sql.Append(("UPDATE mutatie SET bedrag=" + (MelriNor.Conversions.DecimalToString(mutatie.Bedrag.Value) + (", btw=" + (MelriNor.Conversions.DecimalToString(mutatie.Btw.Value) + (" WHERE id=" + (mutatie.ID.ToString() + ";\r\n")))))));
                // Statements are sent in batches of roughly 10,000 characters, so no single
                // command string grows without limit. Each batch is a separate execution.
                if ((sql.Length > 10000)) {
                    this.Database.ExecuteNonQuerySql(sql.ToString());
                    sql = new System.Text.StringBuilder();
                }
            }
            // The remaining statements are flushed here. An empty input sends nothing.
            if ((sql.Length > 0)) {
                this.Database.ExecuteNonQuerySql(sql.ToString());
            }
        }
        
        /// <summary>Resets the original amounts and currency of all mutations.</summary>
        /// <param name="valuta">The currency to set.</param>
        public void ResetValuta(string valuta) {
            // This runs on every row, deleted ones included. Each original amount is copied from
            // the current amount, and the currency is escaped as a string literal.
            this.Database.ExecuteNonQuerySql(("UPDATE mutatie SET originalbedrag=bedrag,originalbtw=btw,originalvaluta=" + (Renterel.DataLayer.Database.EscapeString(valuta) + ";\r\n")));
        }
        
        /// <summary>Resets the parent id of all mutations in a boekjaar.</summary>
        /// <param name="boekjaar">The boekjaar.</param>
        public void ResetParentId(int boekjaar) {
            // Every mutation in the boekjaar becomes top level, deleted ones included.
            this.Database.ExecuteNonQuerySql(("UPDATE mutatie SET parentid=0 where boekjaar=" + (boekjaar.ToString() + ";\r\n")));
        }
        
        /// <summary>Checks if a rekeningkaart is used by a mutation that is not deleted.</summary>
        /// <param name="code">The code of the rekeningkaart.</param>
        /// <returns>True if it is in use, false otherwise.</returns>
        public bool RekeningkaartInUse(CommonTypes.Entities.B36 code) {
            // The parentheses group the OR before the AND, so deleted rows are excluded for both
            // rek and tgr.
            object result = this.Database.ExecuteScalarSql(("SELECT COUNT(id) FROM [mutatie] WHERE ([rek]=" + (code.Value.ToString() + (" OR [tgr]=" + (code.Value.ToString() + ") AND [deleted]=0")))));
            if (((result != null) 
                        && (System.Convert.ToInt32(result) > 0))) {
                return true;
            }
            return false;
        }
        
        /// <summary>Abstract methode, implemented in the descending classes. Used in SelectAll to select all the records from a database and truncate the specific logging table.</summary>
        public abstract void TruncateTable();
        
        /// <summary>Abstract methode, implemented in the descending classes. Used to convert an object in an hashtable that will be used in an insert or update query.</summary>
        /// <param name="actualItem">The object that will be used to convert to an hashtable.</param>
        /// <param name="insert">Specified wether there is a insert required, if not a update is required.</param>
        /// <param name="keepCM">Do not overwrite the CM information, used when fixing data.</param>
        /// <returns>An hashtable containing all the data that will be used in an insert or update.</returns>
        protected abstract System.Collections.Generic.Dictionary<string, string> InsertUpdateValues(CommonTypes.Entities.Mutatie actualItem, bool insert, bool keepCM);
        
        /// <summary>Abstract methode, implemented in the descending classes. Selects the missing ROK numbers.</summary>
        /// <returns>List of Mutation count per non existing ROK value</returns>
        public abstract System.Collections.Generic.List<CommonTypes.Entities.MutatieRekCheck> GetMissingRek();
        
        /// <summary>Abstract methode, implemented in the descending classes. Selects the missing TGR numbers.</summary>
        /// <returns>List of Mutation count per non existing TGR value</returns>
        public abstract System.Collections.Generic.List<CommonTypes.Entities.MutatieRekCheck> GetMissingTgr();
        
        /// <summary>Abstract methode, implemented in the descending classes. Used to move mutations to a different level (parentid).</summary>
        /// <param name="oldParentId">Old parent id.</param>
        /// <param name="newParentID">New parent id.</param>
        public abstract void MoveToParent(int oldParentId, int newParentID);
        
        /// <summary>Abstract methode, implemented in the descending classes. Used to mark/unmark mutations for deletion.</summary>
        /// <param name="ids">An Int collection containing all the ids for which records needs to be selected.</param>
        /// <param name="status">The new status of the mutations.</param>
        public abstract void SetStatus(MelriNor.Data.IntCollection ids, CommonTypes.MutatieStatus status);
        
        /// <summary>Abstract methode, implemented in the descending classes. Selects the boekjaren in a lite mode, without all the restrictions.</summary>
        /// <returns>An integer collection of boekjaren.</returns>
        public abstract MelriNor.Data.IntCollection SelectBoekjaren();
        
        /// <summary>Abstract methode, implemented in the descending classes. Selects the boekjaren from the boekjaar table (not from the mutatie table).</summary>
        /// <returns>An integer collection of boekjaren.</returns>
        public abstract MelriNor.Data.IntCollection SelectBoekjarenInBoekjaarTabel();
        
        /// <summary>Abstract methode, implemented in the descending classes. Deletes an entire boekjaar from the database.</summary>
        /// <param name="boekjaar">The boekjaar to be deleted.</param>
        public abstract void DeleteFullBoekjaar(int boekjaar);
        
        /// <summary>Abstract methode implemented in the descending classes. Checks the uniqueness of a FactuurNumber in the tables mutatie and debcred.</summary>
        /// <param name="Factuurnummer">The Factuurnummer that must be checked.</param>
        /// <param name="boekjaar">The boekjaar for which the kanfact table will be checked.</param>
        /// <param name="debNrVal">The debNr for which the kanfact table will be checked.</param>
        /// <returns>True if it is unique, false otherwise.</returns>
        public abstract bool CheckFactNrUnique(int Factuurnummer, int boekjaar, long debNrVal);
        
        /// <summary>Abstract methode implemented in the descending classes. Selects the highest factuurnummer from table mutatie and debcred.</summary>
        /// <param name="boekjaar">The boekjaar for which the highest ffactuurnummer must be determined.</param>
        /// <param name="debNrVal">Deb number for which the factuurnumber must be checked.</param>
        /// <returns>The highest factuurnummer, or if there is none, -1 will be returned.</returns>
        public abstract int SelectMaxFactNr(int boekjaar, long debNrVal);
        
        /// <summary>Abstract methode, implemented in the descending classes. Used to process the week num updates.</summary>
        /// <param name="updates">List of week num updates, key = mutation id, value = week</param>
        protected abstract void ProcessWeeknumUpdates(System.Collections.Generic.Dictionary<int, int> updates);
        
        /// <summary>Abstract methode, implemented in the descending classes. Used to process the maand num updates.</summary>
        /// <param name="updates">List of maand num updates, key = mutation id, value = maand</param>
        protected abstract void ProcessMaandnumUpdates(System.Collections.Generic.Dictionary<int, int> updates);
        
        /// <summary>Abstract methode, implemented in the descending classes. Resets the BTW incex code int he mutations after a BTW reset</summary>
        /// <param name="codes">List of new codes to be used</param>
        public abstract void ResetBTWCodes(CommonTypes.Entities.B36Collection codes);
        
        /// <summary>Abstract methode, implemented in the descending classes. Used to select the doubles.</summary>
        /// <returns>List of MutatieRekCheck objects</returns>
        public abstract System.Collections.Generic.List<CommonTypes.Entities.MutatieRekCheck> GetDoubles();
        
        /// <summary>Constructor, sets the database.</summary>
        /// <param name="database">The database in which the table mutatie resides.</param>
        protected MutatieTableBase(Administratie database) : 
                base(database) {
        }
    }
}
