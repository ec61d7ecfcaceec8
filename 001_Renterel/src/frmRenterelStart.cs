/*
 * Builds the main window's menus in code at construction, tagging each screen item with a FormKeys
 * value that mnuFormKey_Click hands to FormManager, and recording in adminItems the items that
 * UpdateMenus enables only while App.Current.Administratie is set. The business layer's
 * ActiveAdministratieChanged event is subscribed in the constructor and removed on FormClosed. It
 * re-runs UpdateMenus, moved onto the UI thread when needed. Once the window is shown, Start runs
 * through BeginInvoke: first the registration check, then the last administratie. Closing the
 * administratie, or opening another one, first closes every MDI child.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CommonTypes;
using CommonTypes.Entities;
using MelriNor;
using Renterel.Forms.Management;
using Renterel.Forms.Management.Administraties;
using Renterel.Forms.Management.Filesystem;
using Renterel.Forms.Management.ImportExport;
using Renterel.Forms.Management.Repair;
using Renterel.Forms.Rapport;
using Renterel.Forms.Webshop;

namespace Renterel
{
	/// <summary>
	/// The main MDI window. At start it closes the splash, asks for the registration and licence
	/// code when none is valid, and opens the last administratie (or lets the user choose one). Its
	/// menus reach every screen; those that need an administratie are disabled while none is open.
	/// </summary>
	public class frmRenterelStart : Form
	{
		public delegate void CodeHelpUpdateHandler(string code);
		/// <summary>Template code chosen in the code help; frmTemplateHelp follows it.</summary>
		public event CodeHelpUpdateHandler CodeHelpUpdate;

		/// <summary>
		/// Every item added through AddKey, and the About item, opens its screen through this
		/// instance in mnuFormKey_Click.
		/// </summary>
		public FormManager FormManager = new FormManager();
		/// <summary>First command line argument.</summary>
		public string StartupPin = "";

		private MenuStrip menuStrip1;
		/// <summary>
		/// Kept as fields because UpdateMenus enables these two menus only when their module is
		/// also present; they are not in adminItems, so the shared loop does not override that
		/// check.
		/// </summary>
		private ToolStripMenuItem mnuTelebankieren;
		private ToolStripMenuItem mnuWebwinkel;
		/// <summary>Menu items that need an open administratie.</summary>
		private List<ToolStripItem> adminItems = new List<ToolStripItem>();

		public frmRenterelStart()
		{
			// Must run first, because BuildMenus adds its menus to menuStrip1, which is created
			// here.
			InitializeComponent();
			BuildMenus();
			// Removed again in frmRenterelStart_FormClosed, with the same handler method.
			App.Current.BusinessLayer.Master.AdministratieInfo.ActiveAdministratieChanged += new Renterel.BusinessLayer.RenterelObjects.AdministratieInfo.ActiveAdministratieChangedHandler(AdministratieInfo_ActiveAdministratieChanged);
			// With no administratie open yet, this disables every item in adminItems and sets the
			// plain title.
			UpdateMenus();
		}

		#region Menus

		private void BuildMenus()
		{
			// The last argument of AddMenu and AddItem decides membership in adminItems: opening
			// and Afsluiten pass false so they stay usable with no administratie, while the other
			// items here pass true.
			ToolStripMenuItem m = AddMenu("&Administratie", false);
			AddItem(m, "Administratie &openen...", new EventHandler(mnuAdminOpenen_Click), false);
			AddItem(m, "Administratie &sluiten", new EventHandler(mnuAdminSluiten_Click), true);
			m.DropDownItems.Add(new ToolStripSeparator());
			AddKey(m, "&Boekjaren...", FormKeys.BoekjaarLijst);
			AddItem(m, "&Instellingen...", new EventHandler(mnuInstellingen_Click), true);
			m.DropDownItems.Add(new ToolStripSeparator());
			AddKey(m, "Auditfile &exporteren...", FormKeys.AuditExport);
			AddItem(m, "&Backup maken...", new EventHandler(mnuBackup_Click), true);
			AddItem(m, "Backup &terugzetten...", new EventHandler(mnuRestore_Click), true);
			AddItem(m, "Importeren uit Renterel &3...", new EventHandler(mnuImport3_Click), true);
			m.DropDownItems.Add(new ToolStripSeparator());
			AddItem(m, "A&fsluiten", new EventHandler(mnuAfsluiten_Click), false);

			m = AddMenu("&Stamgegevens", true);
			AddKey(m, "&Rekeningschema", FormKeys.RekeningSchema);
			AddKey(m, "&Debiteuren", FormKeys.Debiteuren);
			AddKey(m, "&Crediteuren", FormKeys.Crediteuren);
			AddKey(m, "&Artikelen", FormKeys.Artikelen);
			AddKey(m, "Artikel&etiketten", FormKeys.ArtikelEtiket);
			AddKey(m, "&BTW groepen", FormKeys.BTWGroepen);
			AddKey(m, "&Valuta en wisselkoersen", FormKeys.ValutaBeheer);
			AddKey(m, "Valuta &toevoegen", FormKeys.Valuta);
			m.DropDownItems.Add(new ToolStripSeparator());
			// A submenu without a handler; it needs no admin flag of its own, as the whole
			// Stamgegevens menu is disabled without an administratie.
			ToolStripMenuItem sub = AddItem(m, "Verwijderde gegevens &herstellen", null, false);
			AddKey(sub, "&Rekeningkaarten", FormKeys.RestoreRekeningkaart);
			AddKey(sub, "&Debiteuren", FormKeys.RestoreDebiteur);
			AddKey(sub, "&Crediteuren", FormKeys.RestoreCrediteur);
			AddKey(sub, "&Artikelen", FormKeys.RestoreArtikel);
			AddKey(sub, "&BTW groepen", FormKeys.RestoreBTWGroep);

			m = AddMenu("&Boekingen", true);
			AddKey(m, "Mutaties &invoeren", FormKeys.InvoerenMutaties);
			AddKey(m, "Inkoop&factuur invoeren", FormKeys.Inkoop);
			m.DropDownItems.Add(new ToolStripSeparator());
			AddKey(m, "&Saldocontrole", FormKeys.SaldoControle);
			AddKey(m, "Saldocontrole &automatisch", FormKeys.SaldoControleAuto);
			m.DropDownItems.Add(new ToolStripSeparator());
			AddKey(m, "Verwijderde mutaties &herstellen", FormKeys.RestoreMutatie);

			m = AddMenu("&Verkoop", true);
			AddKey(m, "Nieuwe &factuur", FormKeys.Factuur);
			AddKey(m, "Facturen &overzicht", FormKeys.FactuurLijst);
			m.DropDownItems.Add(new ToolStripSeparator());
			AddKey(m, "Nieuwe o&rder", FormKeys.Order);
			AddKey(m, "Orders o&verzicht", FormKeys.OrderLijst);
			m.DropDownItems.Add(new ToolStripSeparator());
			AddKey(m, "Nieuwe &contantbon", FormKeys.Bon);
			AddKey(m, "Contantbonnen over&zicht", FormKeys.BonLijst);

			// Passes false on purpose; UpdateMenus sets Enabled for this menu itself, from the
			// open administratie and App.Current.Telebankieren.
			mnuTelebankieren = AddMenu("&Telebankieren", false);
			AddKey(mnuTelebankieren, "&Importconfiguraties", FormKeys.TBConfigs);
			AddKey(mnuTelebankieren, "&Bankbestand importeren", FormKeys.TBImport);
			AddKey(mnuTelebankieren, "&Koppelcriteria", FormKeys.TBCriteria);

			mnuWebwinkel = AddMenu("&Webwinkel", false);
			AddKey(mnuWebwinkel, "&Configuratie", FormKeys.ShopConfig);
			AddKey(mnuWebwinkel, "&Synchroniseren", FormKeys.ShopSync);
			// Not a FormKeys screen: mnuWebshopImport_Click opens it as a single MDI child, and it
			// follows the Enabled state of the Webwinkel menu.
			AddItem(mnuWebwinkel, "&Geïmporteerde klanten en orders", new EventHandler(mnuWebshopImport_Click), false);

			m = AddMenu("&Rapporten", true);
			AddItem(m, "Opvragen &rekeningkaart", new EventHandler(mnuOpvragenRekeningkaart_Click), false);
			AddItem(m, "Opvragen r&apporten", new EventHandler(mnuOpvragenRapporten_Click), false);
			m.DropDownItems.Add(new ToolStripSeparator());
			AddKey(m, "Rapport&definities", FormKeys.Rapporten);

			m = AddMenu("B&eheer", true);
			AddKey(m, "&Printers", FormKeys.Printers);
			AddKey(m, "&Afdruktemplates", FormKeys.TemplateLijst);
			AddKey(m, "Template&codes", FormKeys.TemplateHelp);
			m.DropDownItems.Add(new ToolStripSeparator());
			AddKey(m, "&Bestandsbeheer", FormKeys.DBFiles);
			AddItem(m, "&Repositorybeheer", new EventHandler(mnuRepoManager_Click), false);
			m.DropDownItems.Add(new ToolStripSeparator());
			AddItem(m, "&Database onderhoud...", new EventHandler(mnuRepair_Click), false);

			m = AddMenu("Ve&nster", false);
			AddItem(m, "Alle vensters &sluiten", new EventHandler(mnuVenstersSluiten_Click), false);
			m.DropDownItems.Add(new ToolStripSeparator());
			// WinForms appends the list of open MDI children to this menu, below the separator.
			menuStrip1.MdiWindowListItem = m;

			m = AddMenu("&Help", false);
			AddItem(m, "Controleren op &updates...", new EventHandler(mnuUpdate_Click), false);
			// Wired by hand rather than through AddKey, because AddKey would mark it as needing an
			// administratie.
			ToolStripMenuItem about = AddItem(m, "&Over Renterel...", null, false);
			about.Tag = FormKeys.About;
			about.Click += new EventHandler(mnuFormKey_Click);
		}

		/// <summary>
		/// Adds a top-level menu to menuStrip1; with needsAdmin it is disabled, along with all its
		/// items, while no administratie is open.
		/// </summary>
		private ToolStripMenuItem AddMenu(string text, bool needsAdmin)
		{
			ToolStripMenuItem m = new ToolStripMenuItem(text);
			menuStrip1.Items.Add(m);
			if(needsAdmin)
				adminItems.Add(m);
			return m;
		}

		private ToolStripMenuItem AddItem(ToolStripMenuItem parent, string text, EventHandler click, bool needsAdmin)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(text);
			// A null click leaves the item without a handler, as for submenus.
			if(click != null)
				item.Click += click;
			parent.DropDownItems.Add(item);
			if(needsAdmin)
				adminItems.Add(item);
			return item;
		}

		/// <summary>Item that opens the screen of key through FormManager; needs an administratie.</summary>
		private void AddKey(ToolStripMenuItem parent, string text, FormKeys key)
		{
			ToolStripMenuItem item = AddItem(parent, text, new EventHandler(mnuFormKey_Click), true);
			// mnuFormKey_Click casts this Tag back to FormKeys.
			item.Tag = key;
		}

		/// <summary>
		/// Items that need an administratie follow App.Current.Administratie; the Telebankieren and
		/// Webwinkel menus also need their module in the registration.
		/// </summary>
		private void UpdateMenus()
		{
			bool open = App.Current.Administratie != null;
			foreach(ToolStripItem item in adminItems)
				item.Enabled = open;
			mnuTelebankieren.Enabled = open && App.Current.Telebankieren;
			mnuWebwinkel.Enabled = open && App.Current.Webwinkel;

			// Example: with an administratie named "Test" open in demo mode the title becomes
			// "Renterel 4 - Test [DEMO]".
			string title = "Renterel 4";
			if(open)
				title += " - " + App.Current.Administratie.AdministratieInfo.Naam;
			if(App.Current.DemoMode)
				title += " [DEMO]";
			Text = title;
		}

		/// <summary>
		/// Matches the handler's signature, so Invoke can pass the arguments through as an object
		/// array.
		/// </summary>
		private delegate void ActiveAdministratieChangedInvoker(CommonTypes.Entities.AdministratieInfo admin, int boekjaarID);

		private void AdministratieInfo_ActiveAdministratieChanged(CommonTypes.Entities.AdministratieInfo admin, int boekjaarID)
		{
			// Off the UI thread, Invoke re-enters this method on the UI thread, where
			// InvokeRequired is false and UpdateMenus runs; the return stops the first call from
			// touching the menus itself.
			if(InvokeRequired)
			{
				Invoke(new ActiveAdministratieChangedInvoker(AdministratieInfo_ActiveAdministratieChanged), new object[] { admin, boekjaarID });
				return;
			}
			UpdateMenus();
		}

		#endregion

		#region Start

		private void frmRenterelStart_Shown(object sender, EventArgs e)
		{
			// Run from the message loop, so that an exception reaches Application.ThreadException.
			BeginInvoke(new MethodInvoker(Start));
		}

		private void Start()
		{
			// The splash is closed before the registration dialog can appear.
			App.Current.CloseSplash();
			// When registration is not completed, the main window closes and no administratie is
			// opened.
			if(!CheckRegistratie())
			{
				Close();
				return;
			}
			// Runs again after the registration check, so the menus and title read the App flags
			// as they stand then.
			UpdateMenus();
			OpenLaatsteAdministratie();
		}

		/// <summary>
		/// A stored registration with a licence code valid for this version passes; otherwise the
		/// registration dialog must be completed (or the program stops).
		/// </summary>
		private bool CheckRegistratie()
		{
			// Both checks must pass: the licence holder, and the licence code stored in master
			// setting reglicentie.
			if(App.Current.LicentieHouderCheck() && App.Current.LicentieCodeCheck(App.Current.BusinessLayer.Master.Settings.GetSetting("reglicentie")))
				return true;
			Renterel.Forms.dlgRegistratie dlg = new Renterel.Forms.dlgRegistratie();
			// Only OK counts; cancelling or closing the dialog gives false, and Start then closes
			// the main window.
			bool ok = dlg.ShowDialog(this) == DialogResult.OK;
			dlg.Dispose();
			return ok;
		}

		/// <summary>
		/// Opens the administratie of master setting adminactief, with its newest boekjaar when
		/// defaultlaatsteboekjaar is set. If that is not possible the user chooses one.
		/// </summary>
		private void OpenLaatsteAdministratie()
		{
			int adminActief = Conversions.StringToInt(App.Current.BusinessLayer.Master.Settings.GetSetting("adminactief"));
			CommonTypes.Entities.AdministratieInfo ai = null;
			// Only a positive ID is looked up; otherwise ai stays null and the overview opens.
			if(adminActief > 0)
				ai = App.Current.BusinessLayer.Master.AdministratieInfo.Select(adminActief);
			// The administratie must exist, must not be marked deleted and must pass
			// CheckAdminInfo; any other case goes straight to the overview.
			if(ai != null && ai.Deleted == 0 && App.Current.BusinessLayer.CheckAdminInfo(ai) == CheckAdminInfoResult.OK)
			{
				Cursor cur = App.Current.SetCursor(Cursors.WaitCursor);
				// Stays 0 when defaultlaatsteboekjaar is off or no boekjaar is listed;
				// OpenAdministratie then receives 0.
				int boekjaarID = 0;
				if(Conversions.StringToBool(App.Current.BusinessLayer.Master.Settings.GetSetting("defaultlaatsteboekjaar")))
				{
					// GetBoekjaren lists the newest boekjaar first.
					foreach(Boekjaar bj in App.Current.BusinessLayer.Master.AdministratieInfo.GetBoekjaren(ai))
					{
						boekjaarID = bj.ID;
						break;
					}
				}
				AdminVersionCheck result = App.Current.OpenAdministratie(ai, boekjaarID);
				// The cursor is restored before either the return or the fallback.
				App.Current.SetCursor(cur);
				// Counts as opened only when the result is not No and an administratie is actually
				// open.
				if(result != AdminVersionCheck.No && App.Current.Administratie != null)
					return;
				// A failed version update is not opened silently: the overview asks.
				App.Current.CloseAdministratie();
			}
			ShowAdminOverzicht();
		}

		private void ShowAdminOverzicht()
		{
			// Only one overview is shown at a time; an open one is brought to the front instead.
			foreach(Form f in MdiChildren)
			{
				if(f is frmAdminOverzicht)
				{
					f.Activate();
					return;
				}
			}
			frmAdminOverzicht frm = new frmAdminOverzicht();
			// Init runs before Show, in the same order as ShowChild.
			frm.Init();
			frm.Show();
		}

		/// <summary>
		/// Opens the import for the administratie just created and opened (frmAdminOverzicht, "new
		/// administratie" with import).
		/// </summary>
		public void ShowImport()
		{
			ShowChild(new frmRenterel3Import());
		}

		#endregion

		#region Menu handlers

		private void mnuFormKey_Click(object sender, EventArgs e)
		{
			// Every item with this handler gets its FormKeys Tag, either from AddKey or, for
			// About, set by hand.
			FormManager.OpenForm(new FormKey((FormKeys)((ToolStripItem)sender).Tag));
		}

		/// <summary>
		/// Closes every child window; false when one of them refuses (unsaved work).
		/// </summary>
		private bool CloseChildren()
		{
			// A child can cancel its Close, for example with unsaved work; the count left
			// afterwards tells whether all of them went.
			foreach(Form f in MdiChildren)
				f.Close();
			return MdiChildren.Length == 0;
		}

		private void mnuAdminOpenen_Click(object sender, EventArgs e)
		{
			// The windows of the open administratie close before another one can be opened.
			if(CloseChildren())
				ShowAdminOverzicht();
		}

		private void mnuAdminSluiten_Click(object sender, EventArgs e)
		{
			// The administratie closes only after every child window has closed.
			if(CloseChildren())
				App.Current.CloseAdministratie();
		}

		private void mnuAfsluiten_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void mnuVenstersSluiten_Click(object sender, EventArgs e)
		{
			// The result is not needed here; windows that refuse simply stay open.
			CloseChildren();
		}

		/// <summary>Brings an open child of exactly this type to the front.</summary>
		private bool ActivateChild(Type t)
		{
			foreach(Form f in MdiChildren)
			{
				// Exact type match, so an instance of a subclass does not count.
				if(f.GetType() == t)
				{
					f.Activate();
					return true;
				}
			}
			return false;
		}

		private void ShowChild(RenterelForm f)
		{
			Cursor cur = App.Current.SetCursor(Cursors.WaitCursor);
			// Sets the parent only when the form has none yet.
			if(f.MdiParent == null)
				f.MdiParent = this;
			f.Init();
			f.Show();
			App.Current.SetCursor(cur);
		}

		private void mnuInstellingen_Click(object sender, EventArgs e)
		{
			// One window per type: a second click activates the open one instead of creating
			// another.
			if(!ActivateChild(typeof(frmAdminSettings)))
				ShowChild(new frmAdminSettings());
		}

		private void mnuOpvragenRekeningkaart_Click(object sender, EventArgs e)
		{
			if(!ActivateChild(typeof(frmOpvragenRekeningkaart)))
				ShowChild(new frmOpvragenRekeningkaart());
		}

		private void mnuOpvragenRapporten_Click(object sender, EventArgs e)
		{
			if(!ActivateChild(typeof(frmOpvragenRapporten)))
				ShowChild(new frmOpvragenRapporten());
		}

		private void mnuWebshopImport_Click(object sender, EventArgs e)
		{
			if(!ActivateChild(typeof(frmWebShopImportBase)))
				ShowChild(new frmWebShopImportBase());
		}

		private void mnuRepoManager_Click(object sender, EventArgs e)
		{
			if(!ActivateChild(typeof(frmRepoManager)))
				ShowChild(new frmRepoManager());
		}

		private void mnuBackup_Click(object sender, EventArgs e)
		{
			// Backup and restore share frmBackup, with true selecting restore; each click opens a
			// new window.
			ShowChild(new frmBackup(false));
		}

		private void mnuRestore_Click(object sender, EventArgs e)
		{
			ShowChild(new frmBackup(true));
		}

		private void mnuImport3_Click(object sender, EventArgs e)
		{
			ShowImport();
		}

		private void mnuRepair_Click(object sender, EventArgs e)
		{
			// Modal with this window as owner, and disposed as soon as it closes.
			frmRepairDB frm = new frmRepairDB();
			frm.ShowDialog(this);
			frm.Dispose();
		}

		private void mnuUpdate_Click(object sender, EventArgs e)
		{
			frmCheckUpdate frm = new frmCheckUpdate();
			frm.ShowDialog(this);
			frm.Dispose();
		}

		#endregion

		private void frmRenterelStart_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Uses the same handler method as the constructor, so the business layer no longer
			// calls into this closed window.
			App.Current.BusinessLayer.Master.AdministratieInfo.ActiveAdministratieChanged -= new Renterel.BusinessLayer.RenterelObjects.AdministratieInfo.ActiveAdministratieChangedHandler(AdministratieInfo_ActiveAdministratieChanged);
			// The open administratie is closed together with the main window.
			App.Current.CloseAdministratie();
		}

		private void InitializeComponent()
		{
			this.menuStrip1 = new MenuStrip();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Name = "menuStrip1";
			// 
			// frmRenterelStart
			// 
			this.ClientSize = new Size(1000, 700);
			this.Controls.Add(this.menuStrip1);
			this.IsMdiContainer = true;
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "frmRenterelStart";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Renterel 4";
			this.WindowState = FormWindowState.Maximized;
			this.Shown += new EventHandler(this.frmRenterelStart_Shown);
			this.FormClosed += new FormClosedEventHandler(this.frmRenterelStart_FormClosed);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
