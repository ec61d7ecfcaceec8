/*
 * Shows a searchable list of template codes read from an XML file, so the user can build a dotted
 * path by picking each next segment from the matching names. Each edit of the textbox calls
 * FillList, which walks the XML along the path segments and collects candidates. RefreshTree then
 * puts those candidates into the virtual grid, and RetrieveVirtualRow supplies each row's cell
 * text. Choosing a row, by mouse or with Up/Down in the textbox, rewrites the last segment through
 * UpdateTextbox while suppressTextChange stops a rebuild. A double-click hands the text to
 * CodeSelected, and a frmRenterelStart MDI parent can push text in through HandleCodeHelpUpdate.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Renterel.Controls;
using MelriNor;
using MelriNor.Xml;
using MelriNor.Data;

namespace Renterel.Forms.Management.Templates
{
    public partial class frmTemplateHelp : RenterelForm
    {
        public delegate void CodeSelectedDelegate(string code);

        /// <summary>
        /// Loaded once in the constructor and queried by every FillList call, starting at its codes
        /// element.
        /// </summary>
        protected Document codes;
        /// <summary>
        /// A public delegate field, invoked only from the double-click handler with the whole
        /// textbox text.
        /// </summary>
        public CodeSelectedDelegate CodeSelected;
        /// <summary>
        /// When non-empty, it is joined with a dot in front of the typed text, so lookups start
        /// inside this code's path; it is set through RestrictListToCode.
        /// </summary>
        protected string _restrictListToCode = "";

        protected int IndexActief;

        /// <summary>
        /// True while UpdateTextbox rewrites the text, so txtCode_TextChanged leaves the current
        /// list alone while the user moves through it.
        /// </summary>
        private bool suppressTextChange;

        public frmTemplateHelp()
        {
            InitializeComponent();

            // The Templates folder under RenterelDirectory, plus templatecodes.xml. The file is
            // read once per form instance.
            string path = Misc.AddBS(Misc.AddBS(App.Current.BusinessLayer.RenterelDirectory) + "Templates") + "templatecodes.xml";

            codes = new Document();
            codes.Load(path);

            // A single header set at level 0: Code at 150 px, and Omschrijving at 200 px marked
            // AutoGrow.
            HierarchicalGrid.ColumnDefinition columns = new HierarchicalGrid.ColumnDefinition();
            ColumnHeaderEx column = new ColumnHeaderEx();
            column.Text = "Code";
            column.Width = 150;
            column.OriginalWidth = 150;
            columns.Columns.Add(column);

            column = new ColumnHeaderEx();
            column.Text = "Omschrijving";
            column.Width = 200;
            column.OriginalWidth = 200;
            column.AutoGrow = true;
            columns.Columns.Add(column);

            hierarchicalGrid1.AddColumnHeaderCollection(0, columns);

            hierarchicalGrid1.RetrieveVirtualRow += new HierarchicalGrid.RetrieveVirtualRowHandler(hierarchicalGrid1_RetrieveVirtualRow);
            hierarchicalGrid1.SelectionChanged += new HierarchicalGrid.SelectionChangedHandler(hierarchicalGrid1_SelectionChanged);
            hierarchicalGrid1.MouseDoubleClick += new HierarchicalGrid.MouseDoubleClickHandler(hierarchicalGrid1_MouseDoubleClick);

            if (!DesignMode)
            {
                // Saved state is loaded before it is applied.
                LoadState(Name);
                ApplyFormState();
            }
        }

        private void hierarchicalGrid1_MouseDoubleClick(object sender, HierarchicalGrid.HierarchicalGridEventArgs e)
        {
            if (CodeSelected != null)
            {
                try
                {
                    // Sends the full textbox text, not the clicked row's data, and any exception
                    // from the callback is discarded.
                    CodeSelected(txtCode.Text);
                }
                catch (Exception) { }
            }
        }

        private void hierarchicalGrid1_SelectionChanged(object sender, EventArgs e)
        {
            int idx = hierarchicalGrid1.GetSelectedIndex();
            HandleIdxChange(idx);
        }

        private void HandleIdxChange(int idx)
        {
            // A negative index (no selection) skips the text update but still returns focus to the
            // textbox.
            if (idx >= 0)
            {
                VirtualListItem vi = hierarchicalGrid1.Find(idx);
                if (vi != null && vi.Data != null && vi.Data is TemplateHelpItem)
                {
                    UpdateTextbox((TemplateHelpItem)vi.Data);
                }
            }
            FocusTextbox();
        }

        protected void FocusTextbox()
        {
            txtCode.Focus();
            // Puts the caret at the end with nothing selected, so typing appends to the path.
            txtCode.SelectionStart = txtCode.Text.Length;
            txtCode.SelectionLength = 0;
        }

        protected void UpdateTextbox(TemplateHelpItem src)
        {
            suppressTextChange = true;
            // The later of the last ':' and the last '.' marks where the segment being completed
            // starts. For example, "Order.Cus" with Customer chosen becomes "Order.Customer", and
            // "Date:d" with a format chosen becomes "Date:" plus that format's name.
            int index = Math.Max(txtCode.Text.LastIndexOf(":", StringComparison.OrdinalIgnoreCase), txtCode.Text.LastIndexOf(".", StringComparison.OrdinalIgnoreCase));
            if (index >= 0)
            {
                txtCode.Text = txtCode.Text.Substring(0, index + 1) + src.Code;
            }
            else
            {
                // With no separator, the chosen code replaces the whole text.
                txtCode.Text = src.Code;
            }
            // Cleared only after the assignment, because TextChanged runs during the Text setter.
            suppressTextChange = false;
        }

        private void txtCode_TextChanged(object sender, EventArgs e)
        {
            if (!suppressTextChange)
            {
                FillList(txtCode.Text);
            }
        }

        protected void FillList(string text)
        {
            List<TemplateHelpItem> items = new List<TemplateHelpItem>();
            string[] parts;
            // With restriction "Order" and text "Cus", the parts become ["Order", "Cus"].
            if (_restrictListToCode.Length > 0)
            {
                parts = (_restrictListToCode + '.' + text).Split('.');
            }
            else
            {
                parts = text.Split('.');
            }

            Node node = codes.SelectSingleNode("codes");
            for (int i = 0; i < parts.Length; i++)
			{
                // Every part except the last is one step down, to a type or code child whose name
                // attribute matches exactly.
                if (i < parts.Length - 1)
                {
                    Node part = node.SelectSingleNode("type[@name='" + parts[i] + "']|code[@name='" + parts[i] + "']");
                    node = part;
                    // A code element is followed into the top-level type named by its datatype
                    // attribute.
                    if (part != null && part.Name == "code")
                    {
                        node = codes.SelectSingleNode("codes/type[@name='" + part.GetText("@datatype") + "']");
                        if (part.GetBool("@collection"))
                        {
                            // For collection codes, an all-digit next part is an index and is
                            // skipped. For example, "Lines.2.Amount" steps into Lines, skips 2,
                            // and lists names beginning with Amount under Lines' datatype.
                            if (Misc.DigitsOnly(parts[i + 1]))
                            {
                                i++;
                            }
                        }
                    }
                }
                else
                {
                    string[] find = parts[i].Split(':');
                    if (find.Length == 1)
                    {
                        // With no colon, this lists every type or code child whose name starts
                        // with the part, ignoring case; an empty part lists them all.
                        NodeList nodes = node.SelectNodes("type|code");
                        foreach (Node child in nodes)
                        {
                            if (child.GetText("@name").StartsWith(find[0], StringComparison.OrdinalIgnoreCase))
                            {
                                items.Add(new TemplateHelpItem(child.GetText("@name"), child.GetText("@description")));
                            }
                        }
                    }
                    else
                    {
                        // With a colon, the text before it names an element at the current level.
                        // Every format whose types list is empty or contains that element's
                        // datatype is offered, and the text after the colon does not filter the
                        // result.
                        Node part = node.SelectSingleNode("type[@name='" + find[0] + "']|code[@name='" + find[0] + "']");
                        if (part != null)
                        {
                            string datatype = part.GetText("@datatype");

                            MelriNor.Xml.NodeList nodes = codes.SelectNodes("codes/formats/format");
                            foreach (Node child in nodes)
                            {
                                StringCollection types = new StringCollection(child.GetText("@types"));
                                if (types.Count == 0 || types.Contains(datatype))
                                {
                                    items.Add(new TemplateHelpItem(child.GetText("@name"), child.GetText("@description")));
                                }
                            }
                        }
                    }
                }
                // A step that found no element ends the walk with whatever items were collected,
                // which is none when it failed before the last part.
                if (node == null)
                {
                    break;
                }
            }

            if (items.Count > 1)
            {
                // Sorts by CompareTo, that is, by code ignoring case.
                items.Sort();
            }
            RefreshTree(items);
        }

        private List<TemplateHelpItem> GetProperties(NodeList hits)
        {
            List<TemplateHelpItem> items = new List<TemplateHelpItem>();
            foreach (Node node in hits)
            {
                if (node.NodeType == System.Xml.XmlNodeType.Whitespace)
                {
                    continue;
                }
                items.Add(new TemplateHelpItem(node.GetAttribute("name"), node.GetAttribute("description")));
            }
            return items;
        }

        private List<TemplateHelpItem> GetFormats(NodeList formats, string datatype)
        {
            List<TemplateHelpItem> items = new List<TemplateHelpItem>();
            foreach (Node node in formats)
            {
                if (node.HasAttribute("types"))
                {
                    StringCollection col = new StringCollection(node.GetAttribute("types"));
                    if (col.Count == 0)
                    {
                        items.Add(new TemplateHelpItem(node.GetAttribute("name"), node.GetAttribute("description")));
                        continue;
                    }
                    if (col.Contains(datatype))
                    {
                        items.Add(new TemplateHelpItem(node.GetAttribute("name"), node.GetAttribute("description")));
                    }
                }
                else
                {
                    items.Add(new TemplateHelpItem(node.GetAttribute("name"), node.GetAttribute("description")));
                }
            }
            return items;
        }

        private void frmTemplateHelp_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Undoes the subscription made in frmTemplateHelp_Shown, under the same
            // frmRenterelStart parent check.
            if (this.MdiParent != null && this.MdiParent is frmRenterelStart)
            {
                ((frmRenterelStart)this.MdiParent).CodeHelpUpdate -= new frmRenterelStart.CodeHelpUpdateHandler(this.HandleCodeHelpUpdate);
            }

            FormKey key = new FormKey(FormKeys.TemplateHelp);
            // Removes this form from the main form's FormManager under the TemplateHelp key.
            App.Current.MainForm.FormManager.Remove(key);
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void frmTemplateHelp_Shown(object sender, EventArgs e)
        {
            if (this.MdiParent != null && this.MdiParent is frmRenterelStart)
            {
                ((frmRenterelStart)this.MdiParent).CodeHelpUpdate += new frmRenterelStart.CodeHelpUpdateHandler(this.HandleCodeHelpUpdate);
            }
            // Empty text lists every top-level entry, or every entry under the restricted code.
            FillList("");
        }

        public void HandleCodeHelpUpdate(string code)
        {
            // Setting Text raises TextChanged with suppression off, so the list is refilled for
            // the pushed code.
            txtCode.Text = code;
        }

        public void RestrictListToCode(string code)
        {
            // The list is refilled only when the restriction changes, and always from empty text,
            // not from the current textbox contents.
            if (_restrictListToCode != code)
            {
                _restrictListToCode = code;
                FillList("");
            }
        }

        private void RefreshTree(List<TemplateHelpItem> items)
        {
            hierarchicalGrid1.Clear();

            // The root item carries no data, so RetrieveVirtualRow fills no cells for it; every
            // item becomes one of its children.
            VirtualListItem vi = AddVI(null, null);

            foreach (TemplateHelpItem item in items)
            {
                AddVI(vi, item).Expanded = true;
            }

            // Called on the root after all children are attached.
            vi.SetDepth();
            vi.Expanded = true;

            hierarchicalGrid1.SetData(vi);
            hierarchicalGrid1.ExpandAll(vi);
        }

        private VirtualListItem AddVI(VirtualListItem parent, TemplateHelpItem item)
        {
            VirtualListItem vi = new VirtualListItem();
            if (parent != null)
            {
                parent.Add(vi);
                vi.SetDepth();
            }

            vi.Data = item;

            return vi;
        }

        protected void hierarchicalGrid1_RetrieveVirtualRow(object sender, VirtualItemRowEventArgs e)
        {
            // Rows without a TemplateHelpItem, such as the root, are left without values.
            if (e.Row.Item != null && e.Row.Item.Data != null && e.Row.Columns != null)
            {
                TemplateHelpItem item = (TemplateHelpItem)e.Row.Item.Data;
                if (item != null)
                {
                    if (e.Row.Columns.Count > 0)
                        e.Row.Columns[0].Value = item.Code;
                    if (e.Row.Columns.Count > 1)
                        e.Row.Columns[1].Value = item.Description;
                }
            }
        }

        private void txtCode_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // Up with nothing selected (-1) wraps to the last row; at row 0 it stays at 0.
                case Keys.Up:
                    {
                        int index = hierarchicalGrid1.GetSelectedIndex();
                        if (index > 0)
                        {
                            index--;
                        }
                        else if (index < 0)
                        {
                            index = hierarchicalGrid1.Items.Count - 1;
                        }
                        // The index returned by SetSelectedIndex is what counts, and only a
                        // non-negative result scrolls the grid and rewrites the text.
                        index = hierarchicalGrid1.SetSelectedIndex(index);

                        if (index >= 0)
                        {
                            hierarchicalGrid1.EnsureVisible(index);
                            HandleIdxChange(index);
                        }
                        // Marked handled, so the textbox does not also process the arrow key.
                        e.Handled = true;
                        break;
                    }
                case Keys.Down:
                    {
                        int index = hierarchicalGrid1.GetSelectedIndex();
                        // Down from no selection (-1) asks for row 0.
                        index = hierarchicalGrid1.SetSelectedIndex(index + 1);
                        if (index >= 0)
                        {
                            hierarchicalGrid1.EnsureVisible(index);
                            HandleIdxChange(index);
                        }
                        e.Handled = true;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
    }
}
