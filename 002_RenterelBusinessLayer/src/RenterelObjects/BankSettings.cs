/*
 * Copies the bank settings table of one Administratie into another, and checks whether there is
 * anything to import. ImportExport loads the source records with LoadAll, empties the destination
 * with DeleteTable, and inserts copies through Import in batches of 100. It reports progress as it
 * goes and stops when a cancel request arrives. IsDuplicate reports no record as a duplicate.
 */
using CommonTypes.Entities;
using Renterel.DataLayer.Tables;
using CommonTypes.Clauses;
using System.Globalization;


namespace Renterel.BusinessLayer.RenterelObjects
{
    public class BankSettings : BankSettingsBase
    {

        public override bool CanImport()
        {
            // When SystemRecordsOnly() is true, the table is not queried at all.
            if (SystemRecordsOnly()) return false;

            // is there at least one record?
            Query qr = new Query();
            // ID IsNotNull matches any row, so fetching at most one row is enough to tell whether
            // the table is empty.
            qr.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.IsNotNull));

            if (Select(qr, 1).Count > 0)
                return true;
            else
                return false;
        }

        public BankSettingsCollection LoadAll()
        {
            Query qr = new Query();
            qr.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.IsNotNull));

            // Select is capped at 99999 rows, so LoadAll returns at most that many records.
            return Select(qr, 99999);
        }

        public bool ImportExport(Administratie source, Administratie destination, string msg)
        {
            Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Bank settings " + msg + "...");

            BankSettingsCollection sourceItems = source.BankSettings.LoadAll();
            if (sourceItems.Count > 0)
            {
                // The destination is truncated only when the source has records, so an empty
                // source leaves the destination unchanged.
                destination.BankSettings.DeleteTable();

                BankSettingsCollection items = new BankSettingsCollection();
                int i = 0;
                foreach (CommonTypes.Entities.BankSettings item in sourceItems)
                {

                    // If cancelled here, the destination keeps only the batches imported since it
                    // was truncated.
                    if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
                        return (false);

                    item.ID = 0;
                    items.Add(item);
                    // With 250 records, two batches of 100 are flushed here and the remaining 50
                    // are imported after the loop.
                    if (items.Count >= 100)
                    {
                        destination.BankSettings.Import(items, true);
                        items = new BankSettingsCollection();
                    }

                    // i is incremented before formatting, so the first message reads 1/N.
                    Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Bank settings " + (++i).ToString(CultureInfo.InvariantCulture) + "/" + sourceItems.Count.ToString(CultureInfo.InvariantCulture));

                }

                if (items.Count > 0)
                {
                    destination.BankSettings.Import(items, true);
                    items = new BankSettingsCollection();
                }

                Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Bank settings " + i.ToString(CultureInfo.InvariantCulture) + "/" + sourceItems.Count.ToString(CultureInfo.InvariantCulture));

            }


            return (true);
        }

        public void DeleteTable()
        {
            DLTable.TruncateTable();
        }

        public void Import(BankSettingsCollection items, bool keepCM)
        {
            Insert(items, keepCM);
        }

        public override bool IsDuplicate(CommonTypes.Entities.BankSettings item)
        {
            return (false);
        }

        public BankSettings(Administratie blRoot, BankSettingsTable table) : base(blRoot, table) { }

    }
}
