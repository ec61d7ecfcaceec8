/*
 * Collects article numbers and quantities typed into an edit panel, lists them in a virtual grid
 * with a running label total, and sends the result to a label print job or export. Each finished
 * entry becomes a line in Selected, and the grid is then rebuilt from Selected, which also
 * recomputes totalCount. Every output action first calls FillToPrint. FillToPrint reloads the
 * non-deleted articles, sums the quantities per number and fills ToPrint with one entry per label,
 * preceded by blank entries for the labels to skip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using MelriNor.Xml;
using MelriNor;
using Renterel.Controls;
using CommonTypes.Entities;
using MelriNor.Data;
using Renterel.BusinessLayer;
using Renterel.Utils;
using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Clauses;
using Renterel.Forms.UtilForms;


namespace Renterel.Forms.Artikel
{
	public partial class frmMaakEtiket : Renterel.Controls.RenterelForm
	{
		/// <summary>
		/// Sum of the quantities of all listed lines, reset and recomputed on every grid rebuild
		/// and shown in lblTotaal.
		/// </summary>
		protected int totalCount = 0;
		/// <summary>
		/// Selects the grid and edit definitions loaded in Init.
		/// </summary>
		protected string TemplateName = "artikeletiket";
		/// <summary>
		/// Lines entered by the user, in entry order; the same article number may appear on several
		/// lines.
		/// </summary>
		private CommonTypes.Entities.ArtikelCollection Selected = new CommonTypes.Entities.ArtikelCollection();
		/// <summary>
		/// One entry per label to produce, replaced by each successful FillToPrint call.
		/// </summary>
		private CommonTypes.Entities.ArtikelCollection ToPrint = new CommonTypes.Entities.ArtikelCollection();

		public frmMaakEtiket()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Only at run time: attaches the form as an MDI child of the main form and restores
			// its saved state under the form name.
			if (!this.DesignMode)
			{
				this.MdiParent = (Form)(App.Current.MainForm);
				this.LoadState(this.Name);
				ApplyFormState();
			}
		}

		public override void Init()
		{
			base.Init();
			
			// Both definitions come from the same template: the "line" section drives the grid
			// columns and the "artikel" section the input fields.
			Node selDef = this.GetGridDef(this.TemplateName, "line");
			
			dataGrid1.Init(selDef);
			dataGrid1.MouseClick += new Renterel.Controls.HierarchicalGrid.MouseClickHandler(dataGrid1_MouseClick);
			dataGrid1.RetrieveVirtualColumn += new Renterel.Controls.HierarchicalGrid.RetrieveVirtualColumnHandler(dataGrid1_RetrieveVirtualColumn);
			dataGrid1.MultiSelect = false;

			Node panelDef = this.GetEditDef(this.TemplateName, "artikel");
			editPanel1.PanelDef = panelDef;
			this.editPanel1.DrawPanel(this);
			// Finishing the panel adds a line; leaving a field fills in the description.
			editPanel1.EditPanelFinished += new Renterel.Controls.EditPanel.EditPanelFinishedHandler(this.HandleFinished);
			editPanel1.InputLeave += new Renterel.Controls.EditPanel.InputLeaveHandler(this.HandleFieldLeave);
			editPanel1.AutoComplete = true;

			editPanel1.FinishOnEnter = false;
		}

		protected void dataGrid1_MouseClick(object sender, Renterel.Controls.HierarchicalGrid.HierarchicalGridEventArgs e)
		{
			// Only a right click on an actual row opens the menu, so clicking empty grid space
			// does nothing.
			if (e.MouseEventArgs.Button == MouseButtons.Right && e.Item != null)
			{
				// create dynamische menuitems
				ContextMenu cm = new System.Windows.Forms.ContextMenu();
				cm.MenuItems.Add(new MenuItem("Verwijderen", new EventHandler(this.HandleDeleteClick)));
				cm.Show(dataGrid1, e.MouseEventArgs.Location);
			}
		}

		protected void HandleDeleteClick(object sender, EventArgs e)
		{
			if (dataGrid1.SelectedItems.Count > 0)
			{
				dataGrid1.ClearHighlights();
				string msg = "";
				if (dataGrid1.SelectedItems.Count == 1)
				{
					msg = "Deze regel verwijderen?";
					if (App.Current.ShowMessage(msg, "Regel verwijderen", MessageBoxButtons.YesNo,
						MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2, this) == DialogResult.Yes)
					{
						try
						{
							// Both removals use the selected row's ListIndex as the position, and
							// Selected is changed first while the grid row is still selected. A
							// failure goes to HandleDBError, and the grid is still rebuilt
							// afterwards.
							this.Selected.RemoveAt(this.dataGrid1.SelectedItems[0].ListIndex);
							this.dataGrid1.RemoveItem(this.dataGrid1.SelectedItems[0].ListIndex);
						}
						catch (Exception exc)
						{
							this.HandleDBError(exc);
						}
						// Rebuilding resets totalCount, so the label then shows the total without
						// the removed line.
						this.dataGrid1.SetData(BuildVirtualListItems());
						this.lblTotaal.Text = "Totaal aantal etiketten: " + this.totalCount.ToString();
					}
					this.dataGrid1.Invalidate(true);
				}
			}
		}

		private void dataGrid1_RetrieveVirtualColumn(object sender, VirtualColumnEventArgs e)
		{
			// Only the bestelaantal column is filled here; rows without an article are left
			// untouched.
			CommonTypes.Entities.Artikel a = e.Row.Data as CommonTypes.Entities.Artikel;
			if (a != null)
			{
				if (e.ColumnHeader.Name == "bestelaantal")
				{
					// The quantity is truncated to an integer and formatted culture-independently,
					// so 3.0 shows as "3".
					e.Column.Value = ((int)(decimal)a.BestelAantal).ToString(System.Globalization.CultureInfo.InvariantCulture);
				}
			}
		}

		private void cmdPrint_Click(object sender, System.EventArgs e)
		{
			if (this.FillToPrint())
			{
				if (this.ToPrint.Count > 0)
				{
					this.Print(PrinterSelection.Printer, "artikelen", this.ToPrint, "artikel");
					// Only direct printing closes the form; preview, PDF and the exports keep it
					// open for further output.
					this.Close();
				}
			}
		}

		protected bool FillToPrint()
		{
			// Returns false after telling the user why, so callers print nothing; true means
			// ToPrint was rebuilt.
			if (this.Selected.Count ==0)
			{
				App.Current.ShowMessage(
					"Geen artikelen geselecteerd",
					"Afdrukken",
					MessageBoxButtons.OK,
					MessageBoxIcon.Information, 
					(Form)this);
				return false;
			}

			int skip = 0;
			// Negative skip values are raised to zero further down.
			skip = Conversions.StringToInt(this.txtSkip.Text);

			CommonTypes.Clauses.Query q = new CommonTypes.Clauses.Query();
			// Duplicate numbers collapse in the unique collection, so each article is queried
			// once. Deleted articles are filtered out, and numbers that match no article drop out
			// entirely.
			UniqueStringCollection s = new UniqueStringCollection();
			foreach (CommonTypes.Entities.Artikel a in this.Selected)
			{
				s.Add(a.Nummer);
			}
			q.Clauses.InnerClause.Add(new CommonTypes.Clauses.Clause(ClauseEntity.ArtikelNummer, s, ClauseMatchType.ListMatch));
			q.Clauses.InnerClause.Add(new CommonTypes.Clauses.Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			CommonTypes.Entities.ArtikelCollection arts = App.Current.Administratie.Artikelen.Select(q);
			if (arts == null || arts.Count == 0)
			{
				App.Current.ShowMessage(
					"De invoer heeft niet tot een afdrukbare selectie geleid",
					"Afdrukken",
					MessageBoxButtons.OK,
					MessageBoxIcon.Information, 
					(Form)this);
				return false;
			}

			// Quantities are summed per number across all lines, so lines A×2, A×3 and B×1 give
			// A=5 and B=1.
			Dictionary<string, decimal> bestel = new Dictionary<string, decimal>();
			foreach (CommonTypes.Entities.Artikel art in this.Selected)
			{
				if (bestel.ContainsKey(art.Nummer))
				{
					bestel[art.Nummer] = (decimal)((CommonTypes.Entities.Decimal)bestel[art.Nummer] + art.BestelAantal);
				}
				else
				{
					bestel.Add(art.Nummer, (decimal)art.BestelAantal);
				}
			}
			if (skip < 0)
			{
				skip = 0;
			}

			// ToPrint starts with skip empty articles, so the first positions print blank,
			// followed by each article repeated once per label. With skip 2 and the totals above
			// this gives 2 blanks, five A entries and one B, for 8 entries.
			this.ToPrint = new CommonTypes.Entities.ArtikelCollection();
			for (int i = 0; i < skip; i++)
			{
				this.ToPrint.Add(new CommonTypes.Entities.Artikel());
			}

			foreach (CommonTypes.Entities.Artikel art in arts)
			{
					// Overwrites the loaded article's quantity with the summed total; the loop
					// then adds that same object once per unit.
					art.BestelAantal = (CommonTypes.Entities.Decimal)bestel[art.Nummer];
					for (int i = 0; i < (decimal)art.BestelAantal; i++)
					{
						this.ToPrint.Add(art);
					}
			}

			return true;
		}

		protected void HandleFieldLeave(Renterel.Controls.EditPanel.EditPanelEventArgs e)
		{
			// When the number matches an article, its description is copied into the panel;
			// otherwise the panel is left as is.
			string art = editPanel1.GetFieldValue("nummer");
			if (art.Length > 0)
			{
				CommonTypes.Entities.Artikel a = App.Current.Administratie.Artikelen.Select(art);
				if (a != null)
				{
					editPanel1.SetFieldValue("omschrijving", a.Omschrijving);
				}
			}
		}

		protected void HandleFinished(object sender, EventArgs e)
		{
			// ProcessLine returns true whenever it completes, so after each processed line the
			// panel is cleared and focus goes back to the number field.
			if (this.ProcessLine())
			{
				this.ClearEdit();
				this.editPanel1.SetFieldFocus("nummer");
			}
		}

		protected bool ProcessLine()
		{
			/// het is nodig om invalidate op de datagrid1 toe te passen
			/// anders wordt de cursor firts-field niet op non-focused gezet
			/// kijk naar editpanel.enternext() functie wat uiteindelijk HierarchicalGrid.cs
			/// FormHasFocus verwijderd
			this.dataGrid1.Invalidate(true);
			// Builds a temporary article from the panel values. Only nummer and bestelaantal are
			// read, and the quantity passes through an integer conversion before becoming a
			// decimal.
			CommonTypes.Entities.Artikel art = new CommonTypes.Entities.Artikel();
			Dictionary<string, object> vals = this.editPanel1.GetFormValues();
			foreach (KeyValuePair<string, object> kvp in vals)
			{
				switch (kvp.Key)
				{
					case "nummer":
						art.Nummer = kvp.Value.ToString();
						break;
					case "bestelaantal":
						art.BestelAantal = (CommonTypes.Entities.Decimal)(decimal)Conversions.StringToInt(kvp.Value.ToString());
						break;
				}
			}
			CommonTypes.Entities.Artikel a = App.Current.Administratie.Artikelen.Select(art.Nummer);
			// A known article is stored as a copy of its own with the quantity just entered, so an
			// article entered on several lines keeps each line's quantity. An unknown number is
			// still listed, but FillToPrint leaves it out.
			if (a != null)
			{
				a = a.Clone();
				a.BestelAantal = art.BestelAantal;
				Selected.Add(a);
			}
			else
			{
				Selected.Add(art);
			}

			this.dataGrid1.SetData(BuildVirtualListItems());
			// Scrolls the newest line into view when the grid has rows.
			if (this.dataGrid1.ItemCount > 0)
			{
				this.dataGrid1.EnsureVisible(this.dataGrid1.LastItem());
			}
			this.lblTotaal.Text = "Totaal aantal etiketten: " + this.totalCount.ToString();
			return true;
		}

		/// <summary>
		/// het opbouwen van het virtuele model op grond van de inhoud van de collection + index
		/// </summary>
		protected VirtualListItem BuildVirtualListItems()
		{
			// Cleared here because AddVI adds each line's quantity as it walks the index.
			totalCount = 0;
			CommonTypes.Entities.Index i = this.Selected.BuildIndex();
			// The node returned for the index root becomes the grid's top item; its depth is set
			// and it is expanded so its children show.
			VirtualListItem parent = this.AddVI(null, i);
			parent.SetDepth();
			parent.Expanded = true;
			return parent;
		}

		protected VirtualListItem AddVI(VirtualListItem parent, CommonTypes.Entities.Index i)
		{
			VirtualListItem vli = new VirtualListItem();
			// Rows with an item get a clone, so the grid never holds the objects stored in
			// Selected. Nodes without an item carry null data and add nothing to the total.
			if (i.Item != null)
			{
				CommonTypes.Entities.Artikel art = ((CommonTypes.Entities.Artikel)i.Item).Clone();
				vli.Data = art;
				this.totalCount = this.totalCount + (int)(decimal)art.BestelAantal;
			}
			else
			{
				vli.Data = i.Item;
			}
			vli.Expanded = true;
			if (parent != null)
			{
				parent.Add(vli);
				vli.SetDepth();
			}
			// Recurses through the whole index tree, attaching each child under the node just
			// created.
			foreach (CommonTypes.Entities.Index c in i.Children)
			{
				this.AddVI(vli, c);
			}
			return vli;
		}

		protected VirtualListItem AddVI(VirtualListItem parent, CommonTypes.Entities.Artikel i)
		{
			// Adds a collapsed row of type 0 for a single article; parent must not be null because
			// it is used directly.
			VirtualListItem vli = new VirtualListItem();
				vli.Data = i;
				vli.Expanded = false;
				vli.Type = 0;
				parent.Add(vli);
			vli.SetDepth();
			return vli;
		}

		private void ClearEdit()
		{
			// Empties the inputs and disables editing after each processed line.
			this.editPanel1.ClearForm();
			this.editPanel1.DisableEdit();
		}

		private void frmMaakEtiket_Shown(object sender, EventArgs e)
		{
			// Puts the cursor in the number field as soon as the form appears.
			this.editPanel1.SetFieldFocus("nummer");
		}

		private void cmdCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void cmdPreview_Click(object sender, EventArgs e)
		{
			if (this.FillToPrint())
			{
				if (this.ToPrint.Count > 0)
				{
					this.Print(PrinterSelection.Preview, "artikelen", this.ToPrint, "artikel");
				}
			}
		}

		private void ontwikkelmodeToolStripMenuItem_Click(object sender, EventArgs e)
		{

		}

		private void cmdPdf_Click(object sender, EventArgs e)
		{
			if (this.FillToPrint())
			{
				if (this.ToPrint.Count > 0)
				{
					this.Print(PrinterSelection.Pdf, "artikelen", this.ToPrint, "artikel");
				}
			}
		}

		private void exportExcelToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (this.FillToPrint())
			{
				if (this.ToPrint.Count > 0)
				{
					this.Print(PrinterSelection.Excel, "artikelen", this.ToPrint, "artikel");
				}
			}
		}

		private void exportCSVToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (this.FillToPrint())
			{
				if (this.ToPrint.Count > 0)
				{
					this.Print(PrinterSelection.Csv, "artikelen", this.ToPrint, "artikel");
				}
			}
		}

		private void frmMaakEtiket_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Unregisters the form from the main form's form manager under the ArtikelEtiket key.
			App.Current.MainForm.FormManager.Remove(new FormKey(FormKeys.ArtikelEtiket));
		}

		private void cmdPrintButton_Click(object sender, EventArgs e)
		{
			if (this.FillToPrint())
			{
				if (this.ToPrint.Count > 0)
				{
					// Lets the user pick the output: e-mail goes through CreateAndSendEmail and
					// any other choice goes to Print. The dialog is disposed whether or not it was
					// confirmed.
					dlgOutputSelection dlg = new dlgOutputSelection();
					if (dlg.ShowDialog() == DialogResult.OK)
					{
						if (dlg.Output == PrinterSelection.EMail) // email
						{
							this.CreateAndSendEmail("artikelen", this.ToPrint, "artikel");
						}
						else
						{
							this.Print(dlg.Output, "artikelen", this.ToPrint, "artikel");
						}
					}
					dlg.Dispose();
				}
			}
		}
	}
}
