/*
 * Maintains VAT groups through the shared maintenance base form. The grid is filled from
 * Groepen.LoadAll. Editing works on a clone of the selected group, and Store routes to Update or
 * Insert depending on the group's ID. A virtual "rekening" column is computed for each row when
 * the grid asks for it. Init subscribes to the group-change event, so any change reloads the grid
 * through DataChanged, and OnFormClosed removes that subscription again. Deletion is refused while
 * BTWGroepInUse reports the group as used.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using CommonTypes;
using CommonTypes.Data;
using CommonTypes.Entities;
using Renterel.Controls;

namespace Renterel.Forms.BTWGroep
{
    /// <summary>
    /// VAT groups and their rates. Column "rekening" lists the BTW accounts (type BTW) that carry
    /// the group's code.
    /// </summary>
    public class frmBTWGroepen : frmBeheerBase
    {
        public frmBTWGroepen()
            : base("frmBTWGroepen", "BTW groepen", "btwgroep", "code", FormKeys.BTWGroepen)
        {
        }

        /// <summary>
        /// Read from the current administration on every access, so it always refers to whichever
        /// administration is open at the moment of the call.
        /// </summary>
        private Renterel.BusinessLayer.RenterelObjects.BTWGroep Groepen
        {
            get { return App.Current.Administratie.BTWGroep; }
        }

        public override void Init()
        {
            base.Init();
            dataGrid1.RetrieveVirtualColumn += dataGrid1_RetrieveVirtualColumn;
            // Paired with the removal in OnFormClosed; without that removal a closed form would
            // keep receiving change notifications.
            Groepen.BTWGroepChanged += Groepen_BTWGroepChanged;
        }

        private void Groepen_BTWGroepChanged(Action action, BTWGroepCollection items)
        {
            DataChanged();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Groepen dereferences App.Current.Administratie, so the handler is only removed while
            // an administration is still open.
            if (App.Current.Administratie != null)
                Groepen.BTWGroepChanged -= Groepen_BTWGroepChanged;
            base.OnFormClosed(e);
        }

        private void dataGrid1_RetrieveVirtualColumn(object sender, VirtualColumnEventArgs e)
        {
            CommonTypes.Entities.BTWGroep g = e.Row.Data as CommonTypes.Entities.BTWGroep;
            // Only the "rekening" column of a row that holds a group with a code gets a value
            // here; every other column is left untouched.
            if (g != null && g.Code != null && e.ColumnHeader.Name == "rekening")
            {
                List<string> kaarten = new List<string>();
                // Scans every BTW-type account card for each row the grid asks about, so the cost
                // grows with rows times cards.
                foreach (Rekeningkaart r in App.Current.Administratie.Rekeningschema.GetAllType(RekeningkaartType.BTW))
                {
                    if (r.BTWCode != null && r.BTWCode.Value == g.Code.Value)
                        kaarten.Add(r.Code + " " + r.Description);
                }
                // Two matching cards produce a single text such as "1500 name, 1510 name"; no
                // match gives an empty column.
                e.Column = new VirtualListItemColumn(string.Join(", ", kaarten.ToArray()), null);
            }
        }

        protected override void LoadGrid()
        {
            dataGrid1.SetData(Groepen.LoadAll());
        }

        protected override BaseEntity SelectItem(int id)
        {
            CommonTypes.Entities.BTWGroep g = Groepen.Select(id);
            // The editor gets a clone, so it changes a copy rather than the object Select
            // returned; an unknown id yields null.
            return g != null ? g.Clone() : null;
        }

        protected override BaseEntity CreateItem(int parentId)
        {
            return Groepen.CreateEmptyItem();
        }

        protected override void FromDisplayString(BaseEntity item, string name, string value)
        {
            Groepen.FromDisplayString((CommonTypes.Entities.BTWGroep)item, name, value);
        }

        protected override string Store(BaseEntity item)
        {
            CommonTypes.Entities.BTWGroep g = (CommonTypes.Entities.BTWGroep)item;
            // A group without a code is rejected before anything is written.
            if (g.Code == null)
                return "Vul een geldige code in";
            // An ID above 0 marks an existing group. Any unsuccessful result, from either path, is
            // reported as a duplicate code; null means stored.
            if ((g.ID > 0 ? Groepen.Update(g) : Groepen.Insert(g)).Success)
                return null;
            return "BTW code " + g.Code + " bestaat al";
        }

        protected override string DeleteItem(int id)
        {
            // Returning a message blocks the delete, and null reports success, the same convention
            // Store uses.
            if (Groepen.BTWGroepInUse(id))
                return "Deze BTW groep wordt op rekeningkaarten gebruikt en kan niet verwijderd worden";
            Groepen.Delete(id, DeletedBy.User);
            return null;
        }
    }
}
