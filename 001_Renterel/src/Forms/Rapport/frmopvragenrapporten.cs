/*
 * Turns the account-card query screen it inherits from into a report screen. GenerateData builds
 * the report tree and also fills Rapporten, which is the list the print and export buttons send
 * out. Sort changes the shared static Sorts stack and then searches again, so the next
 * GenerateData run uses the new order. SetColHeaders picks a grid layout from the report code and
 * stores column state separately for each layout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor.Data;
using Renterel.Utils;
using Renterel.Controls;

namespace Renterel.Forms.Rapport {
	public class frmOpvragenRapporten : frmOpvragenRekeningkaart {

		protected IntCollection GridColumns = new IntCollection();

		public frmOpvragenRapporten()
			: base() {
			this.OutputType = "rap";
			this.Text = "Opvragen Rapporten";
			this.Name = "frmOpvragenRapporten";
		}

		protected override void SetStateKey() {
			TableStateKey = "frmopvragenrapporten";
		}

		/// <summary>
		/// editdef and OutputType are set before base.Init. base.Init only runs outside the
		/// designer, so the form does not load data at design time.
		/// </summary>
		public override void Init() {
			editdef = "rapporten";
			this.OutputType = "rap";
			if (!DesignMode) {
				base.Init();
			}
		}

		private void frmOpvragenRapporten_FormClosing(object sender, FormClosingEventArgs e) {
		}

		/// <summary>
		/// The progress feedback opened here is closed at the end. Between the two, every report
		/// gets the query criteria and the output currency resolved from its three-letter code, and
		/// is added to the tree at depth 0.
		/// </summary>
		protected override void GenerateData(VirtualListItem root, B36 min, B36 max, string mutatieFilter, string criteria, string outputValuta) {
			App.Current.OpenProgressFeedback("Rapport genereren", true);
			// The order clauses are copied from the shared Sorts stack in the order they are
			// listed. When the stack is empty, GenerateRapport gets an empty list.
			List<OrderBy> defOrders = new List<OrderBy>();
			if (frmOpvragenRekeningkaart.Sorts != null && frmOpvragenRekeningkaart.Sorts.Count > 0) {
				foreach (SortStack.SortStackEntry se in frmOpvragenRekeningkaart.Sorts) {
					defOrders.Add(se.OrderBy);
				}
			}
			// Rapporten is reset on every run so that reports from an earlier search are never
			// printed.
			Rapporten = new RapportCollection();
			RapportCollection rl = App.Current.Administratie.Rapport.GenerateRapport(min, max, mutatieFilter, defOrders, outputValuta);
			foreach (CommonTypes.Entities.Rapport r in rl) {

				r.Criteria = criteria;
				r.Valuta = App.Current.Administratie.Valuta.Valutas.FindCode3(outputValuta);
				AddRapport(root, r, 0);
				// Rapporten holds this run's reports only; a code already present is not added
				// again, so the first report with that code is the one printed or exported.
				if (!Rapporten.Codes.Contains(r.Code.ToString()))
					Rapporten.Add(r);
			}
			// The grid's sort indicators are set from the same stack that ordered the data, so the
			// headers match the rows shown.
			dataGrid1.SetSortState(frmOpvragenRekeningkaart.Sorts);
			App.Current.CloseProgressFeedback();
		}

		/// <summary>
		/// The node for report code "99" gets ExpandAll(false). Nodes for every other code keep the
		/// state that base.AddRapport gave them.
		/// </summary>
		protected override VirtualListItem AddRapport(VirtualListItem root, CommonTypes.Entities.Rapport r, int depth) {
			VirtualListItem rp = base.AddRapport(root, r, depth);
			if (r.Code.ToString() == "99") {
				rp.ExpandAll(false);
			}
			return rp;
		}


		/// <summary>
		/// Each output handler does nothing until a report is on screen and Rapporten exists. Only
		/// the PrinterSelection target changes between handlers, and both Excel handlers send to
		/// Excel.
		/// </summary>
		protected override void cmdPrint_Click(object sender, System.EventArgs e) {
			if (ReportOnScreen && Rapporten != null)
				Print(PrinterSelection.Printer, "rapporten", Rapporten, "rapport", 1, false, false);
		}

		protected override void cmdPdf_Click(object sender, System.EventArgs e) {
			if (ReportOnScreen && Rapporten != null)
				Print(PrinterSelection.Pdf, "rapporten", Rapporten, "rapport", 1, false, false);
		}

		protected override void cmdCsv_Click(object sender, System.EventArgs e) {
			if (ReportOnScreen && Rapporten != null)
				Print(PrinterSelection.Csv, "rapporten", Rapporten, "rapport", 1, false, false);
		}

		protected override void cmdExcel_ButtonClick(object sender, System.EventArgs e) {
			if (ReportOnScreen && Rapporten != null)
				Print(PrinterSelection.Excel, "rapporten", Rapporten, "rapport", 1, false, false);
		}

		protected override void cmdExcel_Click(object sender, System.EventArgs e) {
			if (ReportOnScreen && Rapporten != null)
				Print(PrinterSelection.Excel, "rapporten", Rapporten, "rapport", 1, false, false);
		}

		protected override void cmdPreview_Click(object sender, System.EventArgs e) {
			if (ReportOnScreen && Rapporten != null)
				Print(PrinterSelection.Preview, "rapporten", Rapporten, "rapport", 1, false, false);
		}

		protected override void cmdPreviewDev_Click(object sender, System.EventArgs e) {
			if (ReportOnScreen && Rapporten != null)
				Print(PrinterSelection.PreviewDev, "rapporten", Rapporten, "rapport", 1, false, false);
		}

		/// <summary>
		/// A new Rapport is used only to turn the column name into a clause entity. Search then
		/// regenerates the data so the updated stack takes effect.
		/// </summary>
		protected override void Sort(string name) {
			ClauseEntity ce = new CommonTypes.Entities.Rapport().GetClauseEntity(name);
			RenterelForm.UpdateSortStack(dataGrid1, ce, frmOpvragenRekeningkaart.Sorts, name);
			Search();
		}

		/// <summary>
		/// Example: code "29" or "39" uses the rapportoa layout, "99" uses rapportbtw, and null or
		/// any other code uses rapportrap.
		/// </summary>
		protected override void SetColHeaders(B36 code, bool kolomMode) {

			// The state is saved before TableStateKey is reassigned below, so the current widths
			// go under the key of the layout being left.
			if (code != null)
				SaveState(TableStateKey);
			if (ColumnWidths == null)
				ColumnWidths = new CaseInsensitiveDictionary<int>();

			dataGrid1.ColDefs.Clear();
			dataGrid1.Columns.Clear();

			MelriNor.Xml.Node colDef;

			if (code == null) {
				colDef = gridDefs.SelectSingleNode("forms/form[@name='rapportrap']");
				TableStateKey = "rapportrap";
			}
			else {
				switch (code.ToString()) {
					case "99":
						colDef = gridDefs.SelectSingleNode("forms/form[@name='rapportbtw']");
						TableStateKey = "rapportbtw";
						break;
					case "29":
					case "39":
						colDef = gridDefs.SelectSingleNode("forms/form[@name='rapportoa']");
						TableStateKey = "rapportoa";
						break;
					default:
						colDef = gridDefs.SelectSingleNode("forms/form[@name='rapportrap']");
						TableStateKey = "rapportrap";
						break;
				}
			}

			ModifyGridDef(colDef);

			// Header collections 1 to 6 are tied to grid levels with fixed colours. Level 6 falls
			// back to the default grid when the layout has no mutatie grid.
			dataGrid1.Init(colDef.SelectSingleNode("grid[@name='default']"));
			dataGrid1.SetColumnHeaderCollection(1, colDef.SelectSingleNode("grid[@name='rekeningkaart']"));
			dataGrid1.ColDefs[1].BackgroundBrush = Brushes.LightGray;
			dataGrid1.ColDefs[1].ForegroundBrush = Brushes.Black;
			dataGrid1.SetColumnHeaderCollection(2, colDef.SelectSingleNode("grid[@name='subt']"));
			dataGrid1.ColDefs[2].BackgroundBrush = Brushes.LightYellow;
			dataGrid1.ColDefs[2].ForegroundBrush = Brushes.Black;
			dataGrid1.SetColumnHeaderCollection(3, colDef.SelectSingleNode("grid[@name='saldo']"));
			dataGrid1.ColDefs[3].BackgroundBrush = Brushes.LightYellow;
			dataGrid1.ColDefs[3].ForegroundBrush = Brushes.Black;
			dataGrid1.SetColumnHeaderCollection(4, colDef.SelectSingleNode("grid[@name='totaal']"));
			dataGrid1.ColDefs[4].BackgroundBrush = Brushes.LightYellow;
			dataGrid1.ColDefs[4].ForegroundBrush = Brushes.Black;
			dataGrid1.SetColumnHeaderCollection(5, colDef.SelectSingleNode("grid[@name='rapport']"));
			dataGrid1.ColDefs[5].BackgroundBrush = Brushes.LightGreen;
			dataGrid1.ColDefs[5].ForegroundBrush = Brushes.Black;

			if (colDef.SelectSingleNode("grid[@name='mutatie']") != null) {
				dataGrid1.SetColumnHeaderCollection(6, colDef.SelectSingleNode("grid[@name='mutatie']"));
				dataGrid1.ColDefs[6].BackgroundBrush = Brushes.White;
				dataGrid1.ColDefs[6].ForegroundBrush = Brushes.Black;
			}
			else {
				dataGrid1.SetColumnHeaderCollection(6, colDef.SelectSingleNode("grid[@name='default']"));
				dataGrid1.ColDefs[6].BackgroundBrush = Brushes.White;
				dataGrid1.ColDefs[6].ForegroundBrush = Brushes.Black;
			}

			// Widths are loaded under the new key and then applied, so each layout keeps its own
			// widths.
			LoadState(TableStateKey);
			dataGrid1.SetColumnWidths(ColumnWidths);

			UpdateControls();
		}

		/// <summary>
		/// The settings for the automatic file-name directory and code are read fresh on each
		/// access.
		/// </summary>
		protected override string AutoFileNamePath {
			get { return App.Current.Administratie.Settings.GetSetting("autonamerapdir"); }
		}

		protected override string AutoFileNameCode {
			get { return App.Current.Administratie.Settings.GetSetting("autonamerapcode"); }
		}
	}
}
