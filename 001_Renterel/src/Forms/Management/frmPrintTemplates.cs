/*
 * Shows a dialog that lists a fixed set of print keys in a virtual-mode grid and lets the user
 * set, for each key, the default print template and printer held in the administration settings.
 * The constructor loads the column layout from Templates\Forms.xml under the startup folder and
 * gives the grid a root item whose children hold only key strings. The grid then asks for each
 * row's cell values through RetrieveVirtualRow, which looks up the template and printer each time.
 * Mouse handlers store the clicked item in GridEvent, and the context-menu handlers read it later,
 * so a click always comes before a menu action.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using CommonTypes.Entities;
using CommonTypes;
using Renterel.Forms.Management.Templates;
using Renterel.Forms.Management.Printers;
using MelriNor.Xml;
using MelriNor.Data;
using Renterel.Controls;

namespace Renterel.Forms.Management
{
  /// <summary>
  /// Summary description for frmPrintTemplates.
  /// </summary>
  public class frmPrintTemplates : RenterelForm
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button cmdOk;
    private System.Windows.Forms.Button cmdCancel;
    private Renterel.Controls.DataGrid dataGrid1;
		/// <summary>
		/// XML document with the form and grid definitions; the constructor loads it before the
		/// grid reads its column headers from it.
		/// </summary>
		protected Document template = new Document();
		/// <summary>
		/// Event arguments of the latest click on the grid, kept so the menu handlers that run
		/// after the menu closes know which row was clicked.
		/// </summary>
		private HierarchicalGrid.HierarchicalGridEventArgs GridEvent;

    public frmPrintTemplates()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

			string path = Application.StartupPath + Path.DirectorySeparatorChar + "Templates" + Path.DirectorySeparatorChar + "Forms.xml";
			
			template.Load(path);
			
			// The grid is set up in order: definition, then headers, then data. Highlights are
			// cleared last, so no row starts out highlighted.
			dataGrid1.Init(GetGridDef("template", "settings"));
			dataGrid1.SetColumnHeaderCollection(1, template.SelectSingleNode("forms/form[@name='template']/grid[@name='settings']"));
			dataGrid1.SetData(BuildVirtualListItems());
			dataGrid1.data.ClearHighlights();

			// These handlers are attached after SetData, so the rows are built and filled through
			// RetrieveVirtualRow only once they are requested.
			dataGrid1.MouseClick += new HierarchicalGrid.MouseClickHandler(dataGrid1_MouseClick);
			dataGrid1.MouseDoubleClick += new HierarchicalGrid.MouseDoubleClickHandler(dataGrid1_MouseDoubleClick);
			dataGrid1.RetrieveVirtualRow += new HierarchicalGrid.RetrieveVirtualRowHandler(dataGrid1_RetrieveVirtualRow);
    }

		/// <summary>
		/// Fills one row whose Data is a key such as "factuur". The key maps to a TemplateType;
		/// None, or a row without Data, leaves the row blank. The default template name for that
		/// type is resolved to a Template, and its source is loaded before SourceType and Source
		/// are read.
		/// </summary>
		private void dataGrid1_RetrieveVirtualRow(object sender, VirtualItemRowEventArgs e)
		{
			if (e.Row.Item.Data != null)
			{
				string key = e.Row.Item.Data.ToString();
				TemplateType tt = App.Current.Administratie.Settings.KeyToTemplateType(key);

				if (tt != TemplateType.None)
				{
					string templateName = App.Current.Administratie.Settings.GetDefaultPrintTemplate(tt);
					Template t = App.Current.Administratie.Templates.GetTemplate(templateName);
					// UpdateSource must run before the "location" and "filename" cells read
					// SourceType and Source.
					t.UpdateSource(App.Current.Administratie.Templates.LoadTemplate(t), App.Current.Administratie.Templates.DefaultTarget);

					int index = 0;
					// The row's value columns and e.Columns are walked in step by index, so both
					// must hold the same columns in the same order; a header Name not matched
					// below leaves its cell unchanged.
					foreach (VirtualListItemColumn i in e.Row.Columns)
					{
						ColumnHeaderEx ch = e.Columns[index];

						switch (ch.Name)
						{
							case "part":
								i.Value = e.Row.Item.Data.ToString();
								break;
							case "name":
								i.Value = t.Naam;
								break;
							case "location":
								// Turns the source kind into a display label; any other SourceType
								// leaves the cell empty.
								switch (t.SourceType)
								{
									case TemplateSource.File:
										i.Value = "Bestand";
										break;
									case TemplateSource.MasterDB:
										i.Value = "Centrale database";
										break;
									case TemplateSource.AdminDB:
										i.Value = "Administratie database";
										break;
									case TemplateSource.Repo:
										i.Value = "Repository";
										break;
								}
								break;

							case "filename":
								string source = t.Source;
								// The path is translated only when both AdministratieInfo and
								// SpecialPath exist; otherwise the raw Source is shown.
								if ((App.Current.Administratie.AdministratieInfo != null) && (App.Current.Administratie.AdministratieInfo.SpecialPath != null))
								{
									source = App.Current.Administratie.AdministratieInfo.SpecialPath.Translate(source);
								}

								i.Value = source;
								break;

							case "printer":

								// A template with loaded XML is looked up by its template type,
								// and one without is looked up by the row key string.
								if (t.Xml != null)
								{
									i.Value = App.Current.GetDefaultPrinter(t.Type, "");
								}
								else
									i.Value = App.Current.GetDefaultPrinter(e.Row.Item.Data.ToString());
								break;
						}
						index++;
					}
				}
			}
		}

		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void cmdOk_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Every click, including a left click or a click on empty space, replaces GridEvent. Only
		/// a right click on an item builds a new menu. The "-" entry is a separator between
		/// template actions and clearing actions.
		/// </summary>
		private void dataGrid1_MouseClick(object sender, HierarchicalGrid.HierarchicalGridEventArgs e)
		{
			GridEvent = e;

			if (e.MouseEventArgs.Button == MouseButtons.Right && e.Item != null)
			{
				ContextMenu cm = new ContextMenu();
				cm.MenuItems.Add(new MenuItem("Bewerken", new EventHandler(HandleEditClick)));
        cm.MenuItems.Add(new MenuItem("Printer toewijzen", new EventHandler(HandlePrinterAddClick)));
        cm.MenuItems.Add(new MenuItem("-"));
				cm.MenuItems.Add(new MenuItem("Leegmaken", new EventHandler(HandleClearClick)));
        cm.MenuItems.Add(new MenuItem("Standaardprinter instellen", new EventHandler(HandlePrinterRemoveClick)));
				cm.Show(dataGrid1, e.MouseEventArgs.Location);
			}
		}

		/// <summary>
		/// A double click does the same as the edit menu entry.
		/// </summary>
		private void dataGrid1_MouseDoubleClick(object sender, HierarchicalGrid.HierarchicalGridEventArgs e)
		{
			GridEvent = e;
			HandleEditClick(sender, e);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPrintTemplates));
			this.cmdOk = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.dataGrid1 = new Renterel.Controls.DataGrid();
			this.SuspendLayout();
			// 
			// cmdOk
			// 
			this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdOk.Location = new System.Drawing.Point(325, 419);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(75, 23);
			this.cmdOk.TabIndex = 1;
			this.cmdOk.Text = "OK";
			this.cmdOk.UseVisualStyleBackColor = true;
			this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(244, 419);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 2;
			this.cmdCancel.Text = "Annuleren";
			this.cmdCancel.UseVisualStyleBackColor = true;
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// dataGrid1
			// 
			this.dataGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.dataGrid1.Cursor = System.Windows.Forms.Cursors.Default;
			this.dataGrid1.FullRowSelect = true;
			this.dataGrid1.ListMode = Renterel.Controls.HierarchicalGridMode.Auto;
			this.dataGrid1.Location = new System.Drawing.Point(13, 13);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.OwnerDraw = true;
			this.dataGrid1.Size = new System.Drawing.Size(387, 400);
			this.dataGrid1.TabIndex = 3;
			this.dataGrid1.UseCompatibleStateImageBehavior = false;
			this.dataGrid1.View = System.Windows.Forms.View.Details;
			this.dataGrid1.VirtualMode = true;
			// 
			// frmPrintTemplates
			// 
			this.AcceptButton = this.cmdOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(412, 454);
			this.Controls.Add(this.dataGrid1);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdOk);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmPrintTemplates";
			this.Text = "Afdruk templates";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Builds an expanded root with eight child items, one for each key in fixed order. A key
		/// that KeyToTemplateType does not recognise shows as a blank row.
		/// </summary>
		protected VirtualListItem BuildVirtualListItems()
		{
			VirtualListItem item1 = new VirtualListItem();
			
			VirtualListItem item2 = new VirtualListItem();
			item2.Data = "artikel";
			item2.Type = VirtualListItem.VirtualListItemType.Item;
			item1.Add(item2);

			item2 = new VirtualListItem();
			item2.Data = "contantbon";
			item2.Type = VirtualListItem.VirtualListItemType.Item;
			item1.Add(item2);

			item2 = new VirtualListItem();
			item2.Data = "debcred";
			item2.Type = VirtualListItem.VirtualListItemType.Item;
			item1.Add(item2);

			item2 = new VirtualListItem();
			item2.Data = "factuur";
			item2.Type = VirtualListItem.VirtualListItemType.Item;
			item1.Add(item2);

			item2 = new VirtualListItem();
			item2.Data = "order";
			item2.Type = VirtualListItem.VirtualListItemType.Item;
			item1.Add(item2);

			item2 = new VirtualListItem();
			item2.Data = "rapport";
			item2.Type = VirtualListItem.VirtualListItemType.Item;
			item1.Add(item2);

			item2 = new VirtualListItem();
			item2.Data = "rekkaart";
			item2.Type = VirtualListItem.VirtualListItemType.Item;
			item1.Add(item2);

			item2 = new VirtualListItem();
			item2.Data = "rekschema";
			item2.Type = VirtualListItem.VirtualListItemType.Item;
			item1.Add(item2);

			item1.Expanded = true;

			return item1;
		}

		/// <summary>
		/// Opens the template picker with the current default preselected. A null result, such as a
		/// cancel, changes nothing. A chosen template is stored by its Source rather than its name,
		/// and the grid is rebuilt so every row is looked up again.
		/// </summary>
		protected void SetDefaultTemplate(string key)
		{
			TemplateType tt = App.Current.Administratie.Settings.KeyToTemplateType(key);
			string templateName = App.Current.Administratie.Settings.GetDefaultPrintTemplate(tt);

      Template t = App.Current.ShowTemplateSelectionDialog(tt, new StringCollection(), new Template(templateName), this, "");
      if (t != null)
      {
        App.Current.Administratie.Settings.SetDefaultPrintTemplate(tt, t.Source);
        dataGrid1.SetData(BuildVirtualListItems());
        dataGrid1.Invalidate(true);
      }
    }

		private void HandleEditClick(object sender, System.EventArgs e)
		{
			// Does nothing when no item was clicked or the clicked item has no key.
			if ((GridEvent != null) && (GridEvent.Item != null) && (GridEvent.Item.Data != null))
			{
				string key = GridEvent.Item.Data.ToString();
				SetDefaultTemplate(key);
			}
		}

    /// <summary>
    /// Opens the printer picker with the current printer for this key's type preselected, and
    /// stores the choice only when the dialog returns OK.
    /// </summary>
    private void HandlePrinterAddClick(object sender, System.EventArgs e)
    {
      string key = GridEvent.Item.Data.ToString();
      TemplateType tt = App.Current.Administratie.Settings.KeyToTemplateType(key);

      dlgKiesPrinter frmPrinter = new dlgKiesPrinter();
      frmPrinter.Init();
      frmPrinter.SelectedPrinter = App.Current.GetDefaultPrinter(tt, "");

      DialogResult result = frmPrinter.ShowDialog(this);
      frmPrinter.Dispose();

      if (result == DialogResult.OK)
      {
        App.Current.Administratie.Settings.SetPrinter(tt, frmPrinter.SelectedPrinter);
        dataGrid1.SetData(BuildVirtualListItems());
        dataGrid1.Invalidate(true);
      }
      frmPrinter.Dispose();
    }

		/// <summary>
		/// Stores an empty printer name for the clicked key's type, then refreshes the grid.
		/// </summary>
		private void HandlePrinterRemoveClick(object sender, System.EventArgs e)
		{
			if ((GridEvent != null) && (GridEvent.Item != null) && (GridEvent.Item.Data != null))
			{
				string key = GridEvent.Item.Data.ToString();
				TemplateType tt = App.Current.Administratie.Settings.KeyToTemplateType(key);

				App.Current.Administratie.Settings.SetPrinter(tt, "");
				dataGrid1.SetData(BuildVirtualListItems());
				dataGrid1.Invalidate(true);
			}
		}

		/// <summary>
		/// Stores an empty template name for the clicked key's type, then refreshes the grid so the
		/// row shows the result.
		/// </summary>
		private void HandleClearClick(object sender, System.EventArgs e)
		{
			if ((GridEvent != null) && (GridEvent.Item != null) && (GridEvent.Item.Data != null))
			{
				string key = GridEvent.Item.Data.ToString();
				TemplateType tt = App.Current.Administratie.Settings.KeyToTemplateType(key);

				App.Current.Administratie.Settings.SetDefaultPrintTemplate(tt, "");
				dataGrid1.SetData(BuildVirtualListItems());
				dataGrid1.Invalidate(true);
			}
		}

	}
}
