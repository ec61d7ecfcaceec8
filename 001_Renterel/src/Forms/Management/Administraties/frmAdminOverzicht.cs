/*
 * Lists the administrations in a hierarchical grid with their bookkeeping years (Boekjaar) as
 * child rows, and lets the user open, create, edit, delete or relocate one. Init builds the tree
 * through BuildVirtualListItems and AddVI, which give each administration a "Laden..." placeholder
 * child of Type 99; dataGrid1_RowExpand later swaps it for the real years. Changes reported by the
 * business layer arrive through AdministratieInfoChanged, are marshalled to the UI thread and
 * patch the tree per action. The subscription is made in Init and removed in FormClosed. Rows
 * whose database check passes get Type 0, and rows that fail get Type 1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonTypes.Data;
using CommonTypes.Entities;
using Renterel.Controls;
using Renterel.BusinessLayer.RenterelObjects;
using Renterel.BusinessLayer;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using CommonTypes;

namespace Renterel.Forms.Management.Administraties
{
	using AdministratieInfo = CommonTypes.Entities.AdministratieInfo;
	using Boekjaar = CommonTypes.Entities.Boekjaar;
	using AdministratieInfoBase = Renterel.BusinessLayer.RenterelObjects.AdministratieInfoBase;

	/// <summary>
	/// The constructor only attaches the form and restores its state; the grid, its handlers and
	/// the change subscription exist only after Init has been called.
	/// </summary>
	public class frmAdminOverzicht : RenterelForm
	{
		private IContainer components;
		private Renterel.Controls.DataGrid dataGrid1;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdAddNew;

        /// <summary>
        /// Matches the AdministratieInfoChanged signature so the handler can pass itself to
        /// Control.Invoke.
        /// </summary>
        delegate void DBChangedHandler(CommonTypes.Data.Action action, AdministratieInfoCollection items);

		public frmAdminOverzicht()
		{
			InitializeComponent();
			// Outside the designer, the form becomes an MDI child of the main form and restores
			// the saved layout stored under its Name.
			if(!DesignMode)
			{
				this.MdiParent = App.Current.MainForm;
				LoadState(this.Name);
				this.ApplyFormState();
			}
		}
		public override void Init()
		{
			MelriNor.Xml.Document doc = App.Current.LoadSystemFormsXml();

			// Order matters: column definitions come first, then the header text from the system
			// forms XML, then widths and finally the data rows.
			dataGrid1.Init(GetGridDef("administraties", "default"));
			dataGrid1.SetColumnHeaderCollection(1, doc.SelectSingleNode("forms/form[@name='administraties']/grid[@name='default']"));
			// Column 1 is drawn in red, and in white on red when selected.
			dataGrid1.ColDefs[1].ForegroundBrush = Brushes.Red;
			dataGrid1.ColDefs[1].BackgroundBrushSelected = Brushes.Red;
			dataGrid1.ColDefs[1].ForegroundBrushSelected = Brushes.White;
			dataGrid1.ColumnWidthChanged += new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);
			dataGrid1.SetColumnWidths(ColumnWidths);
			dataGrid1.SetData(BuildVirtualListItems());
			dataGrid1.ClearHighlights();
            
            
            
			dataGrid1.MouseDoubleClick += new HierarchicalGrid.MouseDoubleClickHandler(dataGrid1_MouseDoubleClick);
			dataGrid1.MouseClick += new HierarchicalGrid.MouseClickHandler(dataGrid1_MouseClick);
			dataGrid1.RetrieveVirtualColumn += new HierarchicalGrid.RetrieveVirtualColumnHandler(dataGrid1_RetrieveVirtualColumn);
			dataGrid1.RowExpand += new HierarchicalGrid.RowExpandHandler(dataGrid1_RowExpand);
			dataGrid1.MultiSelect  = true;
			// Must be undone in FormClosed, or the business layer keeps a reference to this form
			// and keeps calling into it after it closes.
			App.Current.BusinessLayer.Master.AdministratieInfo.AdministratieInfoChanged += new AdministratieInfoBase.AdministratieInfoChangedHandler(AdministratieInfo_AdministratieInfoChanged);
		}
		private void AdministratieInfo_AdministratieInfoChanged(CommonTypes.Data.Action action, AdministratieInfoCollection items)
		{
			// The event may be raised on another thread; Invoke reruns this same method
			// synchronously on the UI thread, and that call takes the else branch.
			if(this.InvokeRequired)
			{
				Invoke(new DBChangedHandler(AdministratieInfo_AdministratieInfoChanged), new object[]{action, items});
			}
			else
			{
				switch(action)
				{
					case CommonTypes.Data.Action.Delete:
						// IDs with no row in the grid are ignored.
						foreach(int id in items.IDs)
						{
							VirtualListItem vli = dataGrid1.FindID(id);
							if(vli != null)
								vli.Remove();
						}
						break;
					case CommonTypes.Data.Action.Reload:
						// Rebuilds the whole tree from storage; SetSelection is then called with
						// id 0.
						Reload(0);
						break;
					case CommonTypes.Data.Action.Update:
						// The row gets fresh data and loses all children, placeholder included;
						// years are filled in at once instead of waiting for RowExpand. With zero
						// years, Expanded is never set and keeps its old value.
						foreach(int id in items.IDs)
						{
							VirtualListItem vli = dataGrid1.FindID(id);
							if(vli != null)
							{
								AdministratieInfo ai = App.Current.BusinessLayer.Master.AdministratieInfo.Select(id);
								vli.Data = ai;
								vli.Items.Clear();
								if(App.Current.BusinessLayer.CheckAdminInfo(ai) == CheckAdminInfoResult.OK)
								{
									vli.Type = 0;
									foreach(Boekjaar bj in App.Current.BusinessLayer.Master.AdministratieInfo.GetBoekjaren(ai))
									{
										AddBoekjaarVI(vli, bj);
										vli.Expanded = true;
									}
								}
								else
								{
									vli.Type = 1;
								}
								// Cache, paint and index are refreshed after each changed row,
								// before EnsureVisible scrolls to it.
								dataGrid1.ClearCache();
								dataGrid1.Invalidate(true);
								dataGrid1.ReindexData();
								dataGrid1.EnsureVisible(vli);
							}
						}

						break;
					case CommonTypes.Data.Action.Insert:
						// Each new administration becomes a top-level row built from a one-node
						// Index. AddVI's placeholder is cleared right away and replaced by the
						// years when the check passes.
						foreach(int id in items.IDs)
						{
							AdministratieInfo ai = App.Current.BusinessLayer.Master.AdministratieInfo.Select(id);
							Index i = new Index(ai);
							VirtualListItem vli = AddVI(dataGrid1.RootItem, i);
							vli.Items.Clear();
							if(App.Current.BusinessLayer.CheckAdminInfo(ai) == CheckAdminInfoResult.OK)
							{
								vli.Type = 0;
								foreach(Boekjaar bj in App.Current.BusinessLayer.Master.AdministratieInfo.GetBoekjaren(ai))
								{
									AddBoekjaarVI(vli, bj);
									vli.Expanded = true;
								}
							}
							else
							{
								vli.Type = 1;
							}
							dataGrid1.ClearCache();
							dataGrid1.Invalidate(true);
							dataGrid1.ReindexData();
							dataGrid1.EnsureVisible(vli);
						}
						break;
					default:
						break;
				}
				// Runs for every action, including unhandled ones.
				dataGrid1.ClearCache();
				dataGrid1.Invalidate(true);
			}
		}
		private void dataGrid1_MouseDoubleClick(object sender, HierarchicalGrid.HierarchicalGridEventArgs e)
		{
			OpenDatabase();
		}
		private void dataGrid1_MouseClick(object sender, HierarchicalGrid.HierarchicalGridEventArgs e)
		{
            // The menu only appears on a right-click over an administration row, not over a year
            // or placeholder row. Its actions work on SelectedItems, not on the clicked item.
            if (e.MouseEventArgs.Button == System.Windows.Forms.MouseButtons.Right && e.Item != null && e.Item.Data is AdministratieInfo)
			{
				ContextMenu _menu = new ContextMenu();
				_menu.MenuItems.Add(new MenuItem("Verwijderen", new EventHandler(HandleDeleteClick)));
				_menu.MenuItems.Add(new MenuItem("Bewerken", new EventHandler(HandleEditClick)));

				//als db bestand niet bestaat, dan optie tonen "lokaliseer"
				AdministratieInfo ai = (AdministratieInfo)e.Item.Data;
                // "Lokaliseer" is offered only for an SQLite database whose error was caused by a
                // missing file.
                if (ai.DBError && ai.Type == DatabaseType.SQLite && ai.LastException != null && ai.LastException.InnerException != null && ai.LastException.InnerException is System.IO.FileNotFoundException)
                {
                    _menu.MenuItems.Add(new MenuItem("Lokaliseer", new EventHandler(HandleFindClick)));
                }
                _menu.Show(dataGrid1, e.MouseEventArgs.Location);
            }
        }

		/// <summary>
		/// Acts only when exactly one row is selected and its administration has an ID above zero.
		/// Choosing a file stores the new path and saves it through the business layer; cancelling
		/// changes nothing.
		/// </summary>
		protected void HandleFindClick(object sender, EventArgs e)
		{
			dataGrid1.ClearHighlights();
			if(dataGrid1.SelectedItems.Count == 1)
			{
				VirtualListItem vli = dataGrid1.SelectedItems[0];
				if(vli != null)
				{
					AdministratieInfo ai = (AdministratieInfo)vli.Data;
					if(ai.ID > 0)
					{
						OpenFileDialog dlg = new OpenFileDialog();
						dlg.CheckFileExists = true;
						dlg.CheckPathExists = true;
						dlg.DefaultExt = "db3";
						dlg.Filter = "Renterel Database|*.db3|Alle bestanden|*.*";
						// Set through reflection so the code still runs where OpenFileDialog has
						// no such property; a null lookup just skips it.
						PropertyInfo pi = typeof(OpenFileDialog).GetProperty("AutoUpgradeEnabled");
						if(pi != null)
							pi.SetValue(dlg, true, null);
						if(dlg.ShowDialog(this) == DialogResult.OK)
						{
							ai.DBNaam = dlg.FileName;
							App.Current.BusinessLayer.Master.AdministratieInfo.Update(ai);
						}
						dlg.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Opens the create/edit form on the selected administration's ID; the dialog result is not
		/// used here.
		/// </summary>
		protected void HandleEditClick(object sender, EventArgs e)
		{
			dataGrid1.ClearHighlights();
			if(dataGrid1.SelectedItems.Count == 1)
			{
				VirtualListItem vli = dataGrid1.SelectedItems[0];
				if(vli != null)
				{
					AdministratieInfo ai = (AdministratieInfo)vli.Data;
					frmMaakAdmin frm = new frmMaakAdmin();
					frm.AdminId = ai.ID;
					frm.Init();
					frm.ShowDialog(this);
					frm.Dispose();
				}
			}

		}

		/// <summary>
		/// Loads all administrations into an Index tree whose root node has no item. Only the
		/// active administration, taken from the "adminactief" setting, gets its years loaded up
		/// front; every other row keeps its placeholder until expanded. The wait cursor is restored
		/// before returning.
		/// </summary>
		protected VirtualListItem BuildVirtualListItems()
		{
			Cursor savedCursor = App.Current.SetCursor(Cursors.WaitCursor);
			int adminActief = MelriNor.Conversions.StringToInt(App.Current.BusinessLayer.Master.Settings.GetSetting("adminactief"));
			Index i = App.Current.BusinessLayer.Master.AdministratieInfo.LoadAll().BuildIndex();
			VirtualListItem vliRoot = AddVI(null, i);
			vliRoot.SetDepth();
			vliRoot.Expanded = true;
			// A setting of zero or less loads no years ahead.
			if(adminActief > 0)
			{
				VirtualListItem vliAdmin = vliRoot.FindID(adminActief);
				if(vliAdmin != null)
				{
					vliAdmin.Items.Clear();
					AdministratieInfo ai = vliAdmin.Data as AdministratieInfo;
					if(App.Current.BusinessLayer.CheckAdminInfo(ai) == CheckAdminInfoResult.OK)
					{
						vliAdmin.Type = 0;
						foreach(Boekjaar bj in App.Current.BusinessLayer.Master.AdministratieInfo.GetBoekjaren(ai))
						{
							AddBoekjaarVI(vliAdmin, bj);
						}
						// Unlike the change handler, Expanded is set here even when there are no
						// years.
						vliAdmin.Expanded = true;
					}
					else
					{
						vliAdmin.Type = 1;
					}
				}
			}
			App.Current.SetCursor(savedCursor);
			return vliRoot;
		}

		private void dataGrid1_RowExpand(object sender, VirtualListItem vli)
		{
			// Only the first expansion does work. Once the placeholder is gone, later expansions
			// find no Type 99 child and return at once.
			if(vli.Data != null && vli.Items.Count > 0 &&  vli.Items[0].Type == 99) //als er nog "Loading..." in staat
			{
				Cursor saveCursor = App.Current.SetCursor(Cursors.WaitCursor);
				vli.Items.Clear();//loading.. verwijderen.
				dataGrid1.ClearCache();
				
				AdministratieInfo ai = (AdministratieInfo)vli.Data;
				BoekjaarCollection bjs = new BoekjaarCollection();

				if(App.Current.BusinessLayer.CheckAdminInfo(ai) == CheckAdminInfoResult.OK)
				{
					vli.Type = 0;
					// Repaints the row so its new Type shows.
					dataGrid1.Invalidate();
					bjs = App.Current.BusinessLayer.Master.AdministratieInfo.GetBoekjaren(ai);
					if(bjs.Count > 0)
					{
						foreach(Boekjaar bj in bjs)
						{
							AddBoekjaarVI(vli, bj);
						}
					}
				}
				else
				{
					// A failed check leaves the row with no children, so expanding it again does
					// not retry the check.
					vli.Type = 1;
					dataGrid1.Invalidate();
					ShowDBProblemMessage(ai);
				}

				App.Current.SetCursor(saveCursor);
			}
		}
		/// <summary>
		/// Recursively mirrors the Index tree. A node with an item becomes a collapsed row holding
		/// the AdministratieInfo and one placeholder child; a node without one, the root, gets null
		/// data. Example: a root with children A and B yields a null root row with rows A and B,
		/// each holding one "Laden..." child.
		/// </summary>
		protected VirtualListItem AddVI(VirtualListItem parent, Index i)
		{
			VirtualListItem vli = new VirtualListItem();
			vli.Type = 0;
			if(parent != null)
			{
				parent.Add(vli);
				vli.SetDepth();
			}
			if(i.Item != null)
			{
				AdministratieInfo ai = (AdministratieInfo)i.Item;
				
				vli.Data = ai;

				VirtualListItem vliLoading = new VirtualListItem();
				vliLoading.Data = "Laden...";
				vliLoading.Type = 99;
				vliLoading.Expanded = false;
				vli.Add(vliLoading);

				vli.Expanded = false;
			}
			else
			{
				vli.Data = i.Item;
				vli.Expanded = false;
			}

			foreach(Index ii in i.Children)
			{
				AddVI(vli, ii);
			}

			return vli;
		}

		/// <summary>
		/// True only while an administration is open and its ID equals ai.ID.
		/// </summary>
		private bool IsCurrentAdministratie(AdministratieInfo ai)
		{
			if(App.Current.Administratie != null)
			{
				if(App.Current.Administratie.AdministratieInfo.ID == ai.ID)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Year rows are leaves with Type 0 and no placeholder, so RowExpand never acts on them.
		/// </summary>
		protected VirtualListItem AddBoekjaarVI(VirtualListItem parent, Boekjaar bj)
		{
			VirtualListItem vli = new VirtualListItem();
			vli.Data = bj;
			vli.Expanded = false;
			vli.Type = 0;
			if(parent != null)
			{
				parent.Add(vli);
				vli.SetDepth();
			}
			return vli;
		}

		/// <summary>
		/// Fills the "naam" column of year rows only: the Description when it is non-empty,
		/// otherwise Jaar formatted with the invariant culture, i.e. plain digits. All other cells
		/// are left to the grid.
		/// </summary>
		private void dataGrid1_RetrieveVirtualColumn(object sender, VirtualColumnEventArgs e)
		{
			if(e.Row.Data is Boekjaar)
			{
				Boekjaar bj = e.Row.Data as Boekjaar;
				if(bj != null && e.ColumnHeader.Name == "naam")
				{
					if(e.Column == null) 
						e.Column = new VirtualListItemColumn("");
					if(bj.Description != null && bj.Description.Length > 0)
						e.Column.Value = bj.Description;
					else
						e.Column.Value = bj.Jaar.ToString(System.Globalization.CultureInfo.InvariantCulture);
				}
			}
		}
		/// <summary>
		/// Selects the row with the given ID. For an administration, the first loaded year marked
		/// Actief is selected instead and its parent expanded. While only the placeholder is
		/// loaded, no year matches and the administration row stays selected. Nothing is selected
		/// when the ID is not found or the index is negative.
		/// </summary>
		private void SetSelection(int adminId)
		{
			VirtualListItem vli = dataGrid1.data.FindID(adminId);
			if(vli != null)
			{
				int selIndex = vli.ListIndex;
				if(vli.Data as AdministratieInfo != null)
				{
					foreach(VirtualListItem vliBoekjaar in vli.Items)
					{
						Boekjaar bj = vliBoekjaar.Data as Boekjaar;
						if(bj != null)
						{
							if(bj.Actief)
							{
								vli.Expanded = true;
								selIndex = vliBoekjaar.ListIndex;
								break;
							}
						}
					}
				}
				if(selIndex >= 0)
				{
					dataGrid1.SetSelectedIndex(selIndex);
					dataGrid1.EnsureVisible(selIndex);
				}
			}
		}
		private void cmdOK_Click(object sender, EventArgs e)
		{
			// A failed open rebuilds the tree, which restores the placeholder and the state of
			// other rows.
			if(!OpenDatabase())
			{
				Reload(0);
			}
		}
		/// <summary>
		/// Works only with exactly one selected row. Selecting an administration opens it, and when
		/// the "defaultlaatsteboekjaar" setting is true, also its last child row's year. If that
		/// child is still the placeholder, the as-cast yields null and no year is passed. Selecting
		/// a year opens its administration (bj.AI) on that year.
		/// </summary>
		private bool OpenDatabase()
		{
			Cursor saveCursor = System.Windows.Forms.Cursors.Default;
			if(dataGrid1.SelectedItems.Count == 1)
			{
				foreach(VirtualListItem vli in dataGrid1.SelectedItems)
				{
					BaseEntity entity = (BaseEntity)vli.Data;
					if(entity != null)
					{
						Boekjaar bj = null;

						AdministratieInfo ai = entity as AdministratieInfo;
						if(ai != null && MelriNor.Conversions.StringToBool(App.Current.BusinessLayer.Master.Settings.GetSetting("defaultlaatsteboekjaar"))) // een administratie is geselecteerd
						{
                            if (vli.Items.Count > 0)
                            {
                                bj = vli.Items[vli.Items.Count - 1].Data as Boekjaar; //geef laatste boekjaar van de administratie
                            }
                        }

                        if (ai == null) //dan is het een boekjaar
						{
							bj = entity as Boekjaar;
							if(bj != null)
							{
								ai = bj.AI;
							}
						}

						if(ai != null)
						{
							if(OpenAdministratie(ai, bj))
							{
								Close();
								return true;
							}
							else
							{
								// On failure the row is marked failed and emptied; without a
								// placeholder, RowExpand will not reload it until the next
								// rebuild.
								vli.Type = 1;
								vli.Items.Clear();
								dataGrid1.ClearCache();
								dataGrid1.Invalidate(true);
								ShowDBProblemMessage(ai);
							}
						}
					}
				}
			}
			return false;
		}

		private void cmdCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Opens the create form for a new administration (AdminId 0). When the form reports an
		/// import, this form closes, the new administration is opened and the import screen is
		/// shown. Otherwise the new row is selected, and if it is not in the tree yet, nothing
		/// happens.
		/// </summary>
		private void cmdAddNew_Click(object sender, EventArgs e)
		{

			frmMaakAdmin frm = new frmMaakAdmin();
			frm.AdminId = 0;
			DialogResult dr = frm.ShowDialog(this);
			frm.Dispose();
			if(dr == DialogResult.OK)
			{
				if(frm.Import)
				{
					this.Close();
					App.Current.OpenAdministratie(frm.AdminInfo);
					App.Current.MainForm.ShowImport();
				}
				else
				{
					SetSelection(frm.AdminInfo.ID);
				}
			}
			frm.Dispose();
		}
		/// <summary>
		/// Asks for confirmation with No as the default button, using singular or plural wording.
		/// Only administration rows are collected; selected year rows are skipped, and with no IDs
		/// the business layer is not called. Rows are not removed here directly. Errors go to
		/// HandleDBError.
		/// </summary>
		private void HandleDeleteClick(object sender, EventArgs e)
		{
			if(dataGrid1.SelectedItems.Count > 0)
			{
				string msg = "";
				if(dataGrid1.SelectedItems.Count == 1)
				{
					msg = "Deze administratie verwijderen?\r\n(Bestanden en databases worden niet verwijderd)";
				}
				else
				{
					msg = "Deze administraties verwijderen?\r\n(Bestanden en databases worden niet verwijderd)";
				}
				if(App.Current.ShowMessage(msg, "Administratie verwijderen", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2, this) == DialogResult.Yes)
				{
					try
					{
						MelriNor.Data.IntCollection items = new MelriNor.Data.IntCollection();
						foreach(VirtualListItem vli in dataGrid1.SelectedItems)
						{
							if(vli.Data != null && vli.Data is AdministratieInfo)
							{
								items.Add(((AdministratieInfo)vli.Data).ID);
							}
						}
						if(items.Count > 0)
						{
							App.Current.BusinessLayer.Master.AdministratieInfo.Delete(items, CommonTypes.Data.DeletedBy.User);
							dataGrid1.ClearCache();
							dataGrid1.Invalidate(true);
						}
					}
					catch(Exception ex)
					{
						HandleDBError(ex);
					}
				}
				dataGrid1.Invalidate(true);
			}
		}
		private void frmAdminOverzicht_Shown(object sender, EventArgs e)
		{
			// Selection is done here rather than in Init, once the form is shown.
			int adminActief = MelriNor.Conversions.StringToInt(App.Current.BusinessLayer.Master.Settings.GetSetting("adminactief"));
			if(adminActief > 0)
			{
				SetSelection(adminActief);
			}
			// Widths are applied again after the form is laid out.
			dataGrid1.SetColumnWidths(ColumnWidths);
			dataGrid1.Refresh();
			dataGrid1.Focus();
		}
		private void frmAdminOverzicht_FormClosed(object sender, FormClosedEventArgs e)
		{
			// A new delegate on the same target and method compares equal, so this removes the one
			// added in Init.
			App.Current.BusinessLayer.Master.AdministratieInfo.AdministratieInfoChanged -= new AdministratieInfoBase.AdministratieInfoChangedHandler(AdministratieInfo_AdministratieInfoChanged);
		}
		/// <summary>
		/// Rebuilds the whole tree from storage and then selects adminId.
		/// </summary>
		public void Reload(int adminId)
		{
			dataGrid1.SetData(BuildVirtualListItems());
			SetSelection(adminId);
		}
		/// <summary>
		/// Opens on the given year when bj is set, otherwise without a year; the cursor is restored
		/// on both paths. If the version check answers No, the user is asked whether to continue.
		/// Yes closes this form and returns true. No closes the administration again and returns
		/// false, so OpenDatabase then treats the row as failed.
		/// </summary>
		private bool OpenAdministratie(AdministratieInfo ai, Boekjaar bj)
		{
			Cursor savedCursor = App.Current.SetCursor(Cursors.WaitCursor);
			if(App.Current.BusinessLayer.CheckAdminInfo(ai) == CheckAdminInfoResult.OK)
			{
				AdminVersionCheck checkVersion;
				if(bj != null)
				{
					checkVersion = App.Current.OpenAdministratie(ai, bj.ID);
				}
				else
				{
					checkVersion = App.Current.OpenAdministratie(ai);
				}
				App.Current.SetCursor(savedCursor);
				if(checkVersion == AdminVersionCheck.No)
				{
					if((App.Current.ShowMessage("Let op, de administratie die u wilt openen is afkomstig van een nieuwere versie van Renterel! Toch deze administratie openen?", "Kies administratie", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, this)) == DialogResult.Yes)
					{
						Close();
						return true;
					}
					else
					{
						App.Current.CloseAdministratie();
						return false;
					}
				}
				return true;
			}
			else
			{
				App.Current.SetCursor(savedCursor);
				return false;
			}
		}

		/// <summary>
		/// Turns the administration's CheckResult into a Dutch message. A missing SQLite file gets
		/// dlgNotFound instead.
		/// </summary>
		private void ShowDBProblemMessage(AdministratieInfo ai)
		{
			switch(ai.CheckResult)
			{
				// OK shows no message at all.
				case CheckAdminInfoResult.OK:
					//OK
					break;
				case CheckAdminInfoResult.NotFound:
					if(ai.Type == DatabaseType.SQLite)
					{
						// The dialog receives the administration's ID and stored file path.
						dlgNotFound dlg = new dlgNotFound();
						dlg.ItemID = ai.ID;
						dlg.itemPath = ai.DBNaam;
						dlg.ShowDialog(this);
						dlg.Dispose();
					}
					else
					{
						App.Current.ShowMessage("Probleem met database bestand: " + (ai.LastException != null ? ai.LastException.Message : ""), "Kies administratie", MessageBoxButtons.OK, MessageBoxIcon.Information, this);
					}
					break;
				case CheckAdminInfoResult.FileLocked:
					App.Current.ShowMessage("Database bestand is geblokkeerd en kan niet worden geopend.", "Kies administratie", MessageBoxButtons.OK, MessageBoxIcon.Information, this);
					break;
				case CheckAdminInfoResult.NoRenterel:
					App.Current.ShowMessage("Database is geen Renterel adminstratie.", "Kies administratie", MessageBoxButtons.OK, MessageBoxIcon.Information, this);
					break;
				case CheckAdminInfoResult.NoDB:
					// NoDB and any unlisted result show the same text as a non-SQLite NotFound,
					// with the exception message appended when there is one.
					App.Current.ShowMessage("Probleem met database bestand: " + (ai.LastException != null ? ai.LastException.Message : ""), "Kies administratie", MessageBoxButtons.OK, MessageBoxIcon.Information, this);
					break;
				case CheckAdminInfoResult.NoAccess:
					App.Current.ShowMessage("Geen toegangsrechten voor deze database.", "Kies administratie", MessageBoxButtons.OK, MessageBoxIcon.Information, this);
					break;
				case CheckAdminInfoResult.ReadOnly:
					App.Current.ShowMessage("Database bestand is gemarkeerd als alleen-lezen en kan niet door Renterel worden gebruikt.", "Kies administratie", MessageBoxButtons.OK, MessageBoxIcon.Information, this);
					break;
				default:
					App.Current.ShowMessage("Probleem met database bestand: " + (ai.LastException != null ? ai.LastException.Message : ""), "Kies administratie", MessageBoxButtons.OK, MessageBoxIcon.Information, this);
					break;
			}
		}
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only on an explicit Dispose does it release the designer components; base.Dispose
            // always runs.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAdminOverzicht));
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdAddNew = new System.Windows.Forms.Button();
            this.dataGrid1 = new Renterel.Controls.DataGrid();
            this.SuspendLayout();
            // 
            // cmdOK
            // 
            this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOK.Location = new System.Drawing.Point(417, 227);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.TabIndex = 1;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(336, 227);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Text = "Annuleren";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdAddNew
            // 
            this.cmdAddNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdAddNew.Location = new System.Drawing.Point(255, 227);
            this.cmdAddNew.Name = "cmdAddNew";
            this.cmdAddNew.Size = new System.Drawing.Size(75, 23);
            this.cmdAddNew.TabIndex = 3;
            this.cmdAddNew.Text = "Nieuw";
            this.cmdAddNew.UseVisualStyleBackColor = true;
            this.cmdAddNew.Click += new System.EventHandler(this.cmdAddNew_Click);
            // 
            // dataGrid1
            // 
            this.dataGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top 
            | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGrid1.Cursor = System.Windows.Forms.Cursors.Default;
            this.dataGrid1.FullRowSelect = true;
            this.dataGrid1.ListMode = Renterel.Controls.HierarchicalGridMode.Auto;
            this.dataGrid1.Location = new System.Drawing.Point(13, 13);
            this.dataGrid1.Name = "dataGrid1";
            this.dataGrid1.OwnerDraw = true;
            this.dataGrid1.Size = new System.Drawing.Size(479, 208);
            this.dataGrid1.TabIndex = 0;
            this.dataGrid1.UseCompatibleStateImageBehavior = false;
            this.dataGrid1.View = System.Windows.Forms.View.Details;
            this.dataGrid1.VirtualMode = true;
            // 
            // frmAdminOverzicht
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(504, 262);
            this.Controls.Add(this.cmdAddNew);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.dataGrid1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Name = "frmAdminOverzicht";
            this.Text = "Kies Administratie";
            this.Shown += new System.EventHandler(this.frmAdminOverzicht_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmAdminOverzicht_FormClosed);
            this.ResumeLayout(false);

		}
        #endregion
	}
}
