/*
 * Shows a rekeningkaart inquiry. Init loads the form definitions and the saved state, draws the
 * filter panel, and fills in the active boekjaar and the admin valuta. Search runs from the Zoeken
 * button, from the end of panel editing or from a sortable header click. It checks the code range
 * and the valuta, turns the panel fields into an XML filter plus a criteria line, and rebuilds the
 * tree below a fresh root through GenerateData. The static Sorts stack gives the mutatie order to
 * every instance. After Init the output buttons stay disabled until a search sets ReportOnScreen,
 * and they then print the last fetched Rekeningkaarten.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor;
using MelriNor.Xml;
using Renterel.Utils;

namespace Renterel.Forms.Rapport
{
    /// <summary>
    /// Opvragen rekeningkaart: the accounts of a code range with their mutaties, filtered by the
    /// panel (boekjaar, periode, boekstuk, ...), sorted on the column headers, in a chosen
    /// currency, on screen and to printer, preview, PDF, Excel or CSV. Base of
    /// frmOpvragenRapporten, which shows reports in the same way.
    /// </summary>
    public class frmOpvragenRekeningkaart : RenterelForm
    {
        /// <summary>Row types: the grid (column definition) a row is drawn with.</summary>
        protected const int RowKaart = 1, RowSubt = 2, RowSaldo = 3, RowTotaal = 4, RowRapport = 5, RowMutatie = 6;
        /// <summary>Panel fields that become a node of the mutatie filter (Mutatie.FiltersToCC).</summary>
        private static readonly string[] FilterNames = { "boekjaar", "date", "boeknr", "tgr", "desc", "extra", "type", "status", "bedrag", "saldonul" };

        /// <summary>Sort of the mutaties, shared by every inquiry window while the program runs.</summary>
        public static SortStack Sorts = new SortStack();
        /// <summary>
        /// Set by SetStateKey before Init passes it to LoadState, so an override of SetStateKey
        /// changes which saved state is read.
        /// </summary>
        protected string TableStateKey;
        /// <summary>Forms.xml form whose edit definition is the filter panel.</summary>
        protected string editdef = "opvragenrekeningkaart";
        /// <summary>Middle part of the autoname settings (autoname + OutputType + dir/code).</summary>
        protected string OutputType = "rek";
        /// <summary>
        /// Loaded once in Init. SetColHeaders reads from it and ModifyGridDef edits its nodes in
        /// place, so a removed extra field stays removed for the life of the window.
        /// </summary>
        protected Document gridDefs;
        protected RapportCollection Rapporten;
        /// <summary>
        /// Result of the last GenerateData. Output prints this collection, not what the grid
        /// currently shows.
        /// </summary>
        protected RekeningkaartCollection Rekeningkaarten;
        /// <summary>
        /// False until the first Search. UpdateControls uses it to enable or disable every output
        /// button.
        /// </summary>
        protected bool ReportOnScreen;
        protected Renterel.Controls.DataGrid dataGrid1 = new Renterel.Controls.DataGrid();
        protected EditPanel epFilter = new EditPanel();
        private ToolStrip toolStrip1 = new ToolStrip();
        private List<ToolStripItem> outputButtons = new List<ToolStripItem>();
        /// <summary>
        /// Set by Search before GenerateData runs, because GenerateData reads it to collapse the
        /// accounts and skip their totals.
        /// </summary>
        private bool saldiOnly;

        public frmOpvragenRekeningkaart()
        {
            Name = "frmOpvragenRekeningkaart";
            Text = "Opvragen rekeningkaart";
            ClientSize = new Size(780, 560);

            toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip1.Items.Add(new ToolStripButton("Zoeken", null, (s, e) => Search()));
            toolStrip1.Items.Add(new ToolStripSeparator());
            AddOutput(new ToolStripButton("Afdrukken", null, cmdPrint_Click));
            AddOutput(new ToolStripButton("Afdrukvoorbeeld", null, cmdPreview_Click));
            AddOutput(new ToolStripButton("PDF", null, cmdPdf_Click));
            ToolStripSplitButton cmdExcel = new ToolStripSplitButton("Excel");
            cmdExcel.ButtonClick += cmdExcel_ButtonClick;
            cmdExcel.DropDownItems.Add("Excel (xls)", null, cmdExcel_Click);
            cmdExcel.DropDownItems.Add("CSV", null, cmdCsv_Click);
            AddOutput(cmdExcel);
            AddOutput(new ToolStripButton("Ontwerpvoorbeeld", null, cmdPreviewDev_Click));

            epFilter.Dock = DockStyle.Top;
            dataGrid1.Dock = DockStyle.Fill;
            dataGrid1.FullRowSelect = true;
            dataGrid1.MultiSelect = false;
            Controls.Add(dataGrid1);
            Controls.Add(epFilter);
            Controls.Add(toolStrip1);
        }

        /// <summary>
        /// The buttons are kept in a separate list so that UpdateControls can toggle them without
        /// touching Zoeken or the separator.
        /// </summary>
        private void AddOutput(ToolStripItem item)
        {
            outputButtons.Add(item);
            toolStrip1.Items.Add(item);
        }

        protected virtual void SetStateKey()
        {
            TableStateKey = "frmopvragenrekeningkaart";
        }

        public override void Init()
        {
            SetStateKey();
            // The order matters: gridDefs must be loaded before SetColHeaders, and the state key
            // must be set before LoadState.
            gridDefs = App.Current.LoadSystemFormsXml();
            LoadState(TableStateKey);
            ApplyFormState();

            epFilter.PanelDef = GetEditDef(editdef);
            epFilter.DrawPanel(this);
            // The panel gets the height of its first control plus 6, or just 6 when the panel
            // draws no controls.
            epFilter.Height = (epFilter.Controls.Count > 0 ? epFilter.Controls[0].Height : 0) + 6;
            epFilter.EditPanelFinished += (s, e) => Search();
            if (App.Current.Administratie.Boekjaar.ActiefBoekjaar != null)
                epFilter.SetFieldValue("boekjaar", App.Current.Administratie.Boekjaar.ActiefBoekjaar.Jaar);
            epFilter.SetFieldValue("valuta", App.Current.Administratie.AdminValuta);

            // Without a chosen sort the mutaties come by date, so the running saldo reads right.
            if (Sorts.Count == 0)
                Sorts.Push(new SortStack.SortStackEntry(new OrderBy(ClauseEntity.Datum, Direction.Ascending), "datum"));
            dataGrid1.ColumnClick += dataGrid1_ColumnClick;
            dataGrid1.ColumnWidthChanged += new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);
            SetColHeaders(null, false);
        }

        /// <summary>
        /// Reads the panel, generates the data below a new root and shows it.
        /// </summary>
        protected void Search()
        {
            Dictionary<string, object> values = epFilter.GetFormValues();
            // Missing keys and null values both become an empty string, and other values are
            // trimmed. Every later test therefore only checks Length or compares text.
            Func<string, string> val = k => values.ContainsKey(k) && values[k] != null ? values[k].ToString().Trim() : "";
            string van = val("van"), tot = val("tot");
            if ((van.Length > 0 && !B36.IsValid(van)) || (tot.Length > 0 && !B36.IsValid(tot)))
            {
                App.Current.ShowMessage("Ongeldige code", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, this);
                return;
            }
            B36 min = van.Length > 0 ? new B36(van) : new B36(0);
            // If tot is empty, a filled van becomes a single-account range. For example, van "100"
            // gives min = max = 100. With both fields empty the range runs from 0 to B36.MaxValue.
            B36 max = tot.Length > 0 ? new B36(tot) : (van.Length > 0 ? min : B36.MaxValue);
            // The valuta is upper-cased before SmartSelect checks it. An empty field falls back to
            // the admin valuta.
            string valuta = val("valuta").Length > 0 ? val("valuta").ToUpperInvariant() : App.Current.Administratie.AdminValuta;
            if (App.Current.Administratie.Valuta.SmartSelect(valuta) == null)
            {
                App.Current.ShowMessage("Valuta " + valuta + " bestaat niet", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, this);
                return;
            }

            // The filter goes to the business layer as XML; the criteria text tells on the
            // printout what was selected.
            Document filter = new Document("<filters/>");
            List<string> criteria = new List<string>();
            foreach (string name in FilterNames)
            {
                string v = val(name);
                // An unchecked checkbox reads as "false" and is skipped like an empty field. A
                // checked one ("true") adds its node but only its title to the criteria, while
                // other values give "title: value".
                if (v.Length == 0 || v == "false")
                    continue;
                filter.Root.AppendChild(name, v);
                string title = epFilter.PanelDef.GetText("fields//field[@name='" + name + "']/@title", name);
                criteria.Add(v == "true" ? title : title + ": " + v);
            }
            saldiOnly = val("alleensaldi") == "true";

            Cursor cursor = App.Current.SetCursor(Cursors.WaitCursor);
            // A single-account range passes its code to SetColHeaders, and a wider range passes
            // null. The headers are rebuilt before the data is generated.
            SetColHeaders(min == max ? min : null, saldiOnly);
            VirtualListItem root = new VirtualListItem();
            root.Expanded = true;
            try
            {
                // On an error the open progress window is closed and the error is reported. The
                // grid is still set with whatever the root holds by then.
                GenerateData(root, min, max, filter.OuterXml, string.Join("; ", criteria.ToArray()), valuta);
            }
            catch (Exception ex)
            {
                App.Current.CloseProgressFeedback(true);
                HandleDBError(ex);
            }
            dataGrid1.ClearCache();
            dataGrid1.SetData(root);
            ReportOnScreen = true;
            UpdateControls();
            App.Current.SetCursor(cursor);
        }

        protected virtual void GenerateData(VirtualListItem root, B36 min, B36 max, string mutatieFilter, string criteria, string outputValuta)
        {
            App.Current.OpenProgressFeedback("Rekeningkaarten ophalen", true);
            List<OrderBy> orders = new List<OrderBy>();
            // The SortStack is enumerated in its own order, and that order is the precedence of
            // the OrderBy list the business layer gets.
            foreach (SortStack.SortStackEntry se in Sorts)
                orders.Add(se.OrderBy);
            Rekeningkaarten = App.Current.Administratie.Rekeningschema.SelectRekeningkaartAndMutaties(min, max, mutatieFilter, orders, outputValuta);
            foreach (Rekeningkaart rk in Rekeningkaarten)
            {
                rk.Criteria = criteria;
                // Every account gets the same criteria text and output valuta, which the screen
                // and the printout use.
                rk.Valuta = App.Current.Administratie.Valuta.Valutas.FindCode3(outputValuta);
                VirtualListItem vi = AddRekeningkaart(root, rk);
                vi.Expanded = !saldiOnly;
                if (!saldiOnly)
                    AddTotalen(vi, rk, 0);
            }
            dataGrid1.SetSortState(Sorts);
            App.Current.CloseProgressFeedback();
        }

        /// <summary>
        /// Type picks the column definition the grid uses for this row. SetDepth is called after
        /// the item is added to its parent.
        /// </summary>
        protected VirtualListItem AddItem(VirtualListItem parent, BaseEntity data, int type)
        {
            VirtualListItem vi = new VirtualListItem();
            vi.Data = data;
            vi.Type = type;
            parent.Add(vi);
            vi.SetDepth();
            return vi;
        }

        /// <summary>The account row with its mutaties below it (collapsed).</summary>
        protected VirtualListItem AddRekeningkaart(VirtualListItem parent, Rekeningkaart rk)
        {
            VirtualListItem vi = AddItem(parent, rk, RowKaart);
            foreach (Mutatie m in rk.Mutaties)
                AddItem(vi, m, RowMutatie);
            return vi;
        }

        /// <summary>
        /// Total rows of an account or report: nietTotaliseren 0 gives total, saldo and balanced
        /// total, 2 only the total, 1 none.
        /// </summary>
        protected void AddTotalen(VirtualListItem parent, BaseEntity e, int nietTotaliseren)
        {
            if (nietTotaliseren == 1)
                return;
            // The same entity is added once for each total row type. Only the Type value tells the
            // grid which of subt, saldo or totaal to draw.
            AddItem(parent, e, RowSubt);
            if (nietTotaliseren == 0)
            {
                AddItem(parent, e, RowSaldo);
                AddItem(parent, e, RowTotaal);
            }
        }

        /// <summary>
        /// The report row with its accounts and sub reports; only the top report is expanded.
        /// </summary>
        protected virtual VirtualListItem AddRapport(VirtualListItem root, CommonTypes.Entities.Rapport r, int depth)
        {
            VirtualListItem rp = AddItem(root, r, RowRapport);
            // Nested reports start collapsed. Their accounts and totals are still added, so
            // expanding one needs no new query.
            rp.Expanded = depth == 0;
            foreach (BaseEntity be in r.Children)
            {
                if (be is CommonTypes.Entities.Rapport)
                    AddRapport(rp, (CommonTypes.Entities.Rapport)be, depth + 1);
                else if (be is Rekeningkaart)
                    AddRekeningkaart(rp, (Rekeningkaart)be);
            }
            AddTotalen(rp, r, r.NietTotaliseren);
            return rp;
        }

        /// <summary>
        /// Grids of form opvragenrekeningkaart: the headers are the mutatie columns, the other
        /// grids draw the rows by type (RowKaart ... RowMutatie).
        /// </summary>
        protected virtual void SetColHeaders(B36 code, bool kolomMode)
        {
            // The same node of gridDefs is selected on each call, so edits made by ModifyGridDef
            // carry over to later calls.
            Node colDef = gridDefs.SelectSingleNode("forms/form[@name='opvragenrekeningkaart']");
            ModifyGridDef(colDef);
            dataGrid1.ColDefs.Clear();
            dataGrid1.Columns.Clear();
            dataGrid1.Init(colDef.SelectSingleNode("grid[@name='default']"));
            // Array index i serves row type i + 1. For example, index 0 "rekeningkaart" is
            // RowKaart = 1 and index 5 "mutatie" is RowMutatie = 6. Index 4 (RowRapport) is null
            // and gets no grid here. The colours array must stay aligned with this one.
            string[] grids = { "rekeningkaart", "subt", "saldo", "totaal", null, "mutatie" };
            Brush[] colours = { Brushes.LightGray, Brushes.LightYellow, Brushes.LightYellow, Brushes.LightYellow, null, Brushes.White };
            for (int i = 0; i < grids.Length; i++)
            {
                if (grids[i] == null)
                    continue;
                dataGrid1.SetColumnHeaderCollection(i + 1, colDef.SelectSingleNode("grid[@name='" + grids[i] + "']"));
                dataGrid1.ColDefs[i + 1].BackgroundBrush = colours[i];
                dataGrid1.ColDefs[i + 1].ForegroundBrush = Brushes.Black;
            }
            // Widths are applied after all grids are set up, taken from the state that Init
            // loaded.
            dataGrid1.SetColumnWidths(ColumnWidths);
            UpdateControls();
        }

        /// <summary>
        /// The extra field of the mutaties is shown only with setting mutshowextra, under the
        /// title of mutextratitle.
        /// </summary>
        protected virtual void ModifyGridDef(Node colDef)
        {
            bool extra = Conversions.StringToBool(App.Current.Administratie.Settings.GetSetting("mutshowextra"));
            string title = App.Current.Administratie.Settings.GetSetting("mutextratitle");
            // The search covers every grid of the form, so the header and the mutatie row lose the
            // extra column together. An empty mutextratitle keeps the title from Forms.xml.
            foreach (Node n in colDef.SelectNodes(".//field[@name='extra']"))
            {
                if (!extra)
                    n.Remove();
                else if (title.Length > 0)
                    n.SetAttribute("title", title);
            }
        }

        protected void UpdateControls()
        {
            foreach (ToolStripItem item in outputButtons)
                item.Enabled = ReportOnScreen;
        }

        private void dataGrid1_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            ColumnHeaderEx ch = dataGrid1.Columns[e.Column] as ColumnHeaderEx;
            // Only sortable headers that have a name start a sort. Other clicks do nothing.
            if (ch != null && ch.IsSortable && ch.Name.Length > 0)
                Sort(ch.Name);
        }

        protected virtual void Sort(string name)
        {
            // Names are mapped through Rekeningkaart. A name with no clause entity comes back as
            // ClauseEntity.Always and is ignored.
            ClauseEntity ce = new Rekeningkaart().GetClauseEntity(name);
            if (ce == ClauseEntity.Always)
                return;
            // Because Sorts is static, the updated order also applies to the next search in any
            // other inquiry window. Search then fetches the data again in the new order.
            RenterelForm.UpdateSortStack(dataGrid1, ce, Sorts, name);
            Search();
        }

        private void Output(PrinterSelection output)
        {
            // Nothing is printed before a search has run, or when no collection was fetched.
            if (ReportOnScreen && Rekeningkaarten != null)
                Print(output, "rekeningkaarten", Rekeningkaarten, "rekkaart", 1, false, false);
        }

        protected virtual void cmdPrint_Click(object sender, EventArgs e) { Output(PrinterSelection.Printer); }
        protected virtual void cmdPdf_Click(object sender, EventArgs e) { Output(PrinterSelection.Pdf); }
        protected virtual void cmdCsv_Click(object sender, EventArgs e) { Output(PrinterSelection.Csv); }
        /// <summary>
        /// The main Excel button and its "Excel (xls)" menu item give the same output. CSV is only
        /// reachable through the dropdown.
        /// </summary>
        protected virtual void cmdExcel_ButtonClick(object sender, EventArgs e) { Output(PrinterSelection.Excel); }
        protected virtual void cmdExcel_Click(object sender, EventArgs e) { Output(PrinterSelection.Excel); }
        protected virtual void cmdPreview_Click(object sender, EventArgs e) { Output(PrinterSelection.Preview); }
        protected virtual void cmdPreviewDev_Click(object sender, EventArgs e) { Output(PrinterSelection.PreviewDev); }

        protected override string AutoFileNamePath
        {
            // The key is built from OutputType. With "rek" the directory comes from setting
            // autonamerekdir and the code from autonamerekcode.
            get { return App.Current.Administratie.Settings.GetSetting("autoname" + OutputType + "dir"); }
        }

        protected override string AutoFileNameCode
        {
            get { return App.Current.Administratie.Settings.GetSetting("autoname" + OutputType + "code"); }
        }
    }
}
