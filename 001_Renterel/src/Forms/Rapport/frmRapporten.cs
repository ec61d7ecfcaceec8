/*
 * Keeps report definitions in the shared grid-and-edit-panel form by overriding its hooks.
 * LoadGrid lists every report, SelectItem and CreateItem supply the entity being edited,
 * FromDisplayString copies each edited field back into it, Store checks and saves it, and
 * DeleteItem removes one. The kaarten and rapporten fields both write into the report's single
 * LinkedItems list, and Store saves those links apart from the report itself. Every RapportChanged
 * event reloads the grid through DataChanged, and the subscription made in Init is removed again
 * when the form closes.
 */
using System.Windows.Forms;
using CommonTypes.Data;
using CommonTypes.Entities;
using MelriNor;

namespace Renterel.Forms.Rapport
{
    /// <summary>
    /// Report definitions: a report groups accounts (kaarten) and other reports (rapporten), with
    /// optional mutatie filters, for the report inquiry. The system reports are built from the
    /// chart of accounts each time and cannot be changed here. Zoeken finds a report through
    /// frmZoekRap.
    /// </summary>
    public class frmRapporten : frmBeheerBase
    {
        /// <summary>
        /// The search bar is added after the base constructor has built its own controls, and it is
        /// docked at the top.
        /// </summary>
        public frmRapporten()
            : base("frmRapporten", "Rapporten", "rapportedit", "code", FormKeys.Rapporten)
        {
            Button cmdSearch = new Button { Text = "Zoeken..." };
            cmdSearch.Click += cmdSearch_Click;
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            top.Controls.Add(cmdSearch);
            Controls.Add(top);
        }

        private Renterel.BusinessLayer.RenterelObjects.Rapport Rapporten
        {
            // This is read again on every use, so it always follows whichever administratie is
            // current at that moment.
            get { return App.Current.Administratie.Rapport; }
        }

        public override void Init()
        {
            base.Init();
            // The subscription is made after base.Init and is undone in OnFormClosed, so the two
            // must stay paired.
            Rapporten.RapportChanged += Rapporten_RapportChanged;
        }

        private void Rapporten_RapportChanged(CommonTypes.Data.Action action, RapportCollection items)
        {
            DataChanged();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The administratie can already be null when the form closes, and then Rapporten would
            // dereference null, so the unsubscribe is skipped.
            if (App.Current.Administratie != null)
                Rapporten.RapportChanged -= Rapporten_RapportChanged;
            base.OnFormClosed(e);
        }

        protected override void LoadGrid()
        {
            dataGrid1.SetData(Rapporten.LoadAll());
        }

        protected override BaseEntity SelectItem(int id)
        {
            CommonTypes.Entities.Rapport r = Rapporten.Select(id);
            // The edit panel works on a deep copy, LinkedItems included, instead of the object
            // that Select returned.
            return r != null ? r.CloneDeep() : null;
        }

        protected override BaseEntity CreateItem(int parentId)
        {
            // parentId is ignored because reports are not kept as a tree.
            return Rapporten.CreateEmptyItem();
        }

        protected override void FromDisplayString(BaseEntity item, string name, string value)
        {
            CommonTypes.Entities.Rapport r = (CommonTypes.Entities.Rapport)item;
            switch (name)
            {
                case "code":
                    // Invalid text leaves Code as it was, so Store then checks the previous code,
                    // or null for a new report.
                    if (B36.IsValid(value))
                        r.Code = new B36(value);
                    break;
                case "description": r.Description = value; break;
                case "filters": r.Filters = value; break;
                case "niettotaliseren": r.NietTotaliseren = Conversions.StringToInt(value); break;
                // Both link fields edit the same LinkedItems list, and each call replaces only the
                // links of its own type.
                case "kaarten": SetLinks(r, RapportLinkType.Kaart, value); break;
                case "rapporten": SetLinks(r, RapportLinkType.Rapport, value); break;
            }
        }

        /// <summary>
        /// The links of one type from a list of codes (comma separated, as the entity shows them).
        /// </summary>
        private static void SetLinks(CommonTypes.Entities.Rapport r, int type, string list)
        {
            // The new list first keeps the links of the other type and then adds the parsed ones.
            // For example, links (Kaart A, Rapport X) with kaarten "B, C" become (Rapport X, Kaart
            // B, Kaart C).
            RapportLinkCollection links = new RapportLinkCollection();
            foreach (RapportLink l in r.LinkedItems)
                if (l.Type != type)
                    links.Add(l);
            // Comma, semicolon and space all split codes, so "B, C" gives an empty piece that is
            // skipped. Invalid codes are dropped without a message, and repeated codes are not
            // merged.
            foreach (string s in list.Split(',', ';', ' '))
                if (s.Trim().Length > 0 && B36.IsValid(s.Trim()))
                    links.Add(new RapportLink(type, new B36(s.Trim())));
            r.LinkedItems = links;
        }

        protected override string Store(BaseEntity item)
        {
            CommonTypes.Entities.Rapport r = (CommonTypes.Entities.Rapport)item;
            // System reports are refused before any other check is made.
            if (r.System)
                return "Een systeemrapport kan niet gewijzigd worden";
            // Code is null when no valid code was ever entered, and a code with value zero is
            // rejected in the same way.
            if (r.Code == null || r.Code.Value == 0)
                return "Vul een rapportcode in";
            if (Rapporten.IsDuplicate(r))
                return "Rapport " + r.Code + " bestaat al";
            // A report inside itself would be generated without end.
            if (r.LinkedItems.Contains(r.Code, RapportLinkType.Rapport))
                return "Een rapport kan zichzelf niet bevatten";
            // An ID of 0 means the report was never stored, so it is inserted; otherwise it is
            // updated.
            TransactionResult tr = r.ID == 0 ? Rapporten.Insert(r) : Rapporten.Update(r);
            if (!tr.Success)
                return "Het rapport is niet opgeslagen";
            // Update leaves the links alone; this writes them for both.
            Rapporten.SetLinkedItems(r.Code, r.LinkedItems);
            // Returning null tells the base form that the save worked; any string is shown as the
            // error.
            return null;
        }

        protected override string DeleteItem(int id)
        {
            CommonTypes.Entities.Rapport r = Rapporten.Select(id);
            if (r == null)
                return null;
            if (r.System)
                return "Een systeemrapport kan niet verwijderd worden";
            // Only Rapport-type links from other reports block the delete; links to accounts do
            // not.
            if (Rapporten.RapportForLinkedItem(r.Code, RapportLinkType.Rapport).Count > 0)
                return "Dit rapport is opgenomen in een ander rapport";
            Rapporten.Delete(id, DeletedBy.User);
            return null;
        }

        private void cmdSearch_Click(object sender, System.EventArgs e)
        {
            frmZoekRap frm = new frmZoekRap();
            frm.Init();
            if (frm.ShowDialog(this) == DialogResult.OK && frm.SelectedItem != null)
            {
                // A report that the grid cannot find is still shown in the edit panel, just
                // without being selected in the grid.
                VirtualListItem li = dataGrid1.FindID(frm.SelectedItem.ID);
                if (li != null)
                {
                    dataGrid1.SetSelectedIndex(li.ListIndex);
                    dataGrid1.EnsureVisible(li.ListIndex);
                }
                BaseEntity item = SelectItem(frm.SelectedItem.ID);
                if (item != null)
                    ShowItem(item);
            }
            // The dialog is disposed whatever the result was.
            frm.Dispose();
        }
    }
}
