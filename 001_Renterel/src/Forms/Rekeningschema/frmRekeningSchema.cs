/*
 * Keeps the chart of accounts in the shared grid-and-edit-panel form, shown as a tree. LoadGrid
 * walks Schema.RekeningschemaIndex recursively into VirtualListItems. The parent account is not an
 * entity field: ShowItem writes the parent's code into the panel, and Store reads it back, turns
 * it into ParentID and checks for cycles before it inserts or updates. Every other field is parsed
 * by the business object. RekeningkaartChanged events reload the grid.
 */
using System.Windows.Forms;
using CommonTypes.Data;
using CommonTypes.Entities;
using Renterel.Controls;
using Rekeningkaart = CommonTypes.Entities.Rekeningkaart;

namespace Renterel.Forms.Rekeningschema
{
    /// <summary>
    /// Chart of accounts: the Rekeningkaarten as a tree on ParentID. Field "parentcode" holds the
    /// code of the account a card falls under (empty: top level).
    /// </summary>
    public class frmRekeningSchema : frmBeheerBase
    {
        public frmRekeningSchema()
            : base("frmRekeningSchema", "Rekeningschema", "rekeningschema", "code", FormKeys.RekeningSchema)
        {
            // Printing uses the collection that PrintData returns, together with this data key and
            // template.
            PrintDataKey = "rekeningschema";
            PrintTemplate = "rekschema";
        }

        private Renterel.BusinessLayer.RenterelObjects.Rekeningkaart Schema
        {
            get { return App.Current.Administratie.Rekeningschema; }
        }

        public override void Init()
        {
            base.Init();
            Schema.RekeningkaartChanged += Schema_RekeningkaartChanged;
        }

        private void Schema_RekeningkaartChanged(Action action, RekeningkaartCollection items)
        {
            DataChanged();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (App.Current.Administratie != null)
                Schema.RekeningkaartChanged -= Schema_RekeningkaartChanged;
            base.OnFormClosed(e);
        }

        protected override void LoadGrid()
        {
            // The index root becomes the top grid item. SetDepth runs on it only after the whole
            // subtree is built.
            VirtualListItem root = AddVI(null, Schema.RekeningschemaIndex);
            root.SetDepth();
            dataGrid1.SetData(root);
        }

        /// <summary>
        /// Depth-first copy of the index: every item starts expanded, and children are added in
        /// index order.
        /// </summary>
        private VirtualListItem AddVI(VirtualListItem parent, Index i)
        {
            VirtualListItem itm = new VirtualListItem();
            itm.Data = i.Item;
            itm.Expanded = true;
            if (parent != null)
            {
                // A child is attached to its parent before its own children are added, so its
                // parent is already set when SetDepth runs.
                parent.Add(itm);
                itm.SetDepth();
            }
            foreach (Index c in i.Children)
                AddVI(itm, c);
            return itm;
        }

        protected override BaseEntity SelectItem(int id)
        {
            Rekeningkaart r = Schema.Select(id);
            // The edit panel works on a copy, not on the object that Select returned.
            return r != null ? r.Clone() : null;
        }

        protected override BaseEntity CreateItem(int parentId)
        {
            return Schema.CreateEmptyItem(parentId);
        }

        protected override void ShowItem(BaseEntity item)
        {
            base.ShowItem(item);
            // A ParentOf value of 0 means top level, and the field then shows empty text.
            Rekeningkaart parent = ParentOf(item) > 0 ? Schema.Select(ParentOf(item)) : null;
            editPanel1.SetFieldValue("parentcode", parent != null ? parent.Code.ToString() : "");
        }

        protected override void FromDisplayString(BaseEntity item, string name, string value)
        {
            // Every field except parentcode is parsed by the business object.
            Schema.FromDisplayString((Rekeningkaart)item, name, value);
        }

        protected override string Store(BaseEntity item)
        {
            Rekeningkaart r = (Rekeningkaart)item;
            // Code is null when the code entered was not valid.
            if (r.Code == null)
                return "Vul een geldige code in";

            // The parent code is read straight from the panel, because it is not an entity field.
            string code = editPanel1.GetFieldValue("parentcode").Trim();
            // Empty text means top level. Text that is not a valid B36 code gives a null parent,
            // and so the same "bestaat niet" message as an unknown code.
            Rekeningkaart parent = code.Length > 0 && B36.IsValid(code) ? Schema.Select(new B36(code)) : null;
            if (code.Length > 0 && parent == null)
                return "Rekeningkaart " + code + " bestaat niet";
            // ParentID is set before CheckCircleRef so that the new parent is the one checked. For
            // example, with A under B, putting B under A is refused.
            r.ParentID = parent != null ? parent.ID : 0;
            if (!Schema.CheckCircleRef(r))
                return "Een rekeningkaart kan niet onder zichzelf of een onderliggende kaart vallen";

            // Any failed insert or update is reported as a duplicate code.
            if ((r.ID > 0 ? Schema.Update(r) : Schema.Insert(r)).Success)
                return null;
            return "Rekeningkaart " + r.Code + " bestaat al";
        }

        protected override string DeleteItem(int id)
        {
            // A card used in mutaties is refused; any other card is deleted as a user delete.
            if (Schema.RekeningkaartInUse(id))
                return "Deze rekeningkaart wordt in mutaties gebruikt en kan niet verwijderd worden";
            Schema.Delete(id, DeletedBy.User);
            return null;
        }

        protected override BaseEntityCollection PrintData()
        {
            return Schema.Rekeningschema;
        }
    }
}
