/*
 * UI tests that drive the application's Windows Forms screens through UiFixture. Each test runs
 * inside UiFixture.Run and usually starts a fresh administratie, opens a screen by FormKeys, and
 * fills fields and clicks buttons by their text. It then polls with WaitFor until the screen
 * reaches the expected state and checks the resulting data in ui.App.Administratie. Control access
 * is wrapped in ui.Invoke, and modal windows are started through MainForm.BeginInvoke so the
 * invoking call returns instead of waiting inside ShowDialog.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using CommonTypes.Entities;
using MelriNor.Xml;
using Renterel.Controls;
using Renterel.Forms;
using Renterel.Forms.DebiteurCrediteur;
using Renterel.Forms.Management.Repair;
using Renterel.Forms.Management.Templates;
using Renterel.Forms.Management.Valuta;
using Xunit;

namespace Renterel.Tests
{
	public class ScreenTests
	{
		[Fact]
		public void DebiteurAddedInEditorIsListedAndFound()
		{
			UiFixture.Run(ui =>
			{
				ui.NewAdministratie("Proef");
				Form lijst = ui.Open(FormKeys.Debiteuren);
				foreach(string naam in new[] { "Jansen BV", "Pietersen" })
				{
					ui.Click(lijst, "Nieuw");
					frmDebCredEdit edit = ui.WaitFor(() => UiFixture.Window<frmDebCredEdit>());
					ui.Invoke(() => { EditPanel ep = UiFixture.Find<EditPanel>(edit); ep.SetFieldValue("naam", naam); ep.SetFieldValue("adresvestiging.plaats", "Utrecht"); });
					ui.Click(edit, "OK");
					ui.WaitFor(() => !edit.Visible);
				}
				string[] namen = ui.WaitFor(() =>
				{
					// Only rows whose Data is an int are counted as debtor rows; that int is the
					// key passed to DebCred.Select to get the stored name.
					string[] l = UiFixture.Find<HierarchicalGrid>(lijst).ListItems.Where(v => v.Data is int).Select(v => ui.App.Administratie.DebCred.Select((int)v.Data).Naam).ToArray();
					// Returning null until both entries appear makes WaitFor keep polling, so a
					// list that has reloaded only partly is not asserted on.
					return l.Length == 2 ? l : null;
				});
				// Sorting before the comparison means the grid's display order does not matter.
				Assert.Equal(new[] { "Jansen BV", "Pietersen" }, namen.OrderBy(x => x));

				// Verwijderen of the selected first row (Jansen BV) reloads the list with the other one.
				HierarchicalGrid lijstGrid = ui.Invoke(() => UiFixture.Find<HierarchicalGrid>(lijst));
				ui.Invoke(() => lijstGrid.SetSelectedIndex(0));
				ui.Click(lijst, "Verwijderen");
				Form vraag = ui.WaitFor(() => UiFixture.Window<Renterel.Forms.UtilForms.dlgMessageBox>());
				ui.Click(vraag, "Ja");
				// Waits until exactly one row is left and that row still carries a debtor key.
				ui.WaitFor(() => lijstGrid.ItemCount == 1 && lijstGrid.Find(0).Data is int);

				frmZoekDeb zoek = ui.Invoke(() => new frmZoekDeb());
				// ShowDialog is only queued with BeginInvoke; calling it directly inside Invoke
				// would block the test until the dialog closed.
				ui.Invoke(() => { zoek.Init(); ui.MainForm.BeginInvoke(new MethodInvoker(() => zoek.ShowDialog(ui.MainForm))); });
				ui.WaitFor(() => zoek.Visible);
				// The lower-case partial text "piet" should match only Pietersen, so the search
				// grid is expected to hold a single row.
				ui.Invoke(() => UiFixture.Find<EditPanel>(zoek).SetFieldValue("smart", "piet"));
				ui.Click(zoek, "Zoeken");
				ui.WaitFor(() => UiFixture.Find<HierarchicalGrid>(zoek).ItemCount == 1);
				ui.Click(zoek, "OK");
				ui.WaitFor(() => !zoek.Visible);
				Assert.Equal("Pietersen", ((DebCred)zoek.SelectedItem).Naam);
			});
		}

		[Fact]
		public void BoekjaarChosenInListBecomesActive()
		{
			UiFixture.Run(ui =>
			{
				ui.NewAdministratie("Proef");
				ui.Invoke(() =>
				{
					foreach(int jaar in new[] { 2023, 2024 })
					{
						Boekjaar b = new Boekjaar { Jaar = jaar, Description = "Boekjaar " + jaar, StartDatum = new Date(jaar, 1, 1), EindDatum = new Date(jaar, 12, 31) };
						ui.App.Administratie.Boekjaar.CreateBoekjaar(b, 0, b.StartDatum, false, false, false);
					}
				});
				// Picks whichever year is not already active so the final assertion proves the
				// list changed it, e.g. if 2023 is active it chooses 2024, otherwise 2023.
				int kies = ui.App.Administratie.Boekjaar.ActiefBoekjaar != null && ui.App.Administratie.Boekjaar.ActiefBoekjaar.Jaar == 2023 ? 2024 : 2023;
				Form lijst = ui.Open(FormKeys.BoekjaarLijst);
				ui.Invoke(() =>
				{
					HierarchicalGrid grid = UiFixture.Find<HierarchicalGrid>(lijst);
					// Looks up the row whose Boekjaar has the chosen year and selects it by that
					// row's ListIndex, not by its position in ListItems.
					grid.SetSelectedIndex(grid.ListItems.First(v => v.Data is Boekjaar && ((Boekjaar)v.Data).Jaar == kies).ListIndex);
				});
				ui.Click(lijst, "OK");
				ui.WaitFor(() => !lijst.Visible);
				Assert.Equal(kies, ui.App.Administratie.Boekjaar.ActiefBoekjaar.Jaar);
			});
		}

		[Fact]
		public void ValutaAndExchangeRateAreAdded()
		{
			UiFixture.Run(ui =>
			{
				ui.NewAdministratie("Proef");
				// A new administratie has EUR.
				frmValuta f = (frmValuta)ui.Open(FormKeys.Valuta);
				ui.Invoke(() => { f.txtCode.Text = "USD"; f.txtCodeS.Text = "$"; f.txtDesc.Text = "Dollar"; });
				ui.Click(f, "OK");
				ui.WaitFor(() => !f.Visible);
				// The stored codes must be exactly EUR from the new administratie plus the USD
				// just entered, sorted alphabetically.
				Assert.Equal(new[] { "EUR", "USD" }, ui.App.Administratie.Valuta.Valutas.Cast<Valuta>().Select(v => v.Code3).OrderBy(c => c));
				// A second USD is a duplicate and is not stored.
				Valuta dubbel = ui.App.Administratie.Valuta.CreateEmptyItem();
				dubbel.Code3 = "USD";
				dubbel.Code1 = "U";
				// Insert reports the duplicate through Success being false on its result.
				Assert.False(ui.App.Administratie.Valuta.Insert(dubbel).Success);

				Form beheer = ui.Open(FormKeys.ValutaBeheer);
				ui.Click(beheer, "Koers wijzigen");
				Form koers = ui.WaitFor(() => UiFixture.Window<frmXchRate>());
				ui.Invoke(() =>
				{
					koers.Controls.OfType<ComboBox>().First().SelectedItem = "USD";
					// The text is built with the application's own decimal separator, giving "0,9"
					// or "0.9", so it is read as 0.9 whatever the culture.
					UiFixture.Find<TextBox>(koers).Text = "0" + ui.App.BusinessLayer.DataFormat.DecimalSeparator + "9";
				});
				ui.Click(koers, "OK");
				ui.WaitFor(() => !koers.Visible);
				// The rate entered for USD is read back as the USD to EUR pair.
				Assert.Equal(0.9m, ui.App.Administratie.ExchangeRate.Select("USD", "EUR").Xchg.Value);
			});
		}

		[Fact]
		public void FileStoredInAdministratieIsListedAndReadBack()
		{
			UiFixture.Run(ui =>
			{
				ui.NewAdministratie("Proef");
				byte[] data = Encoding.UTF8.GetBytes("Notitie bij de administratie");
				// The path the file manager gives a file added to its top folder.
				Assert.True(ui.Invoke(() => ui.App.Administratie.SaveFile("DB.admin://" + "\\" + "notitie.txt", data, System.DateTime.Now, "")));
				Form fm = ui.Open(FormKeys.DBFiles);
				// File manager rows carry XML Nodes, and the first element named "file" is taken
				// as the stored note.
				Node n = ui.Invoke(() => UiFixture.Find<HierarchicalGrid>(fm).ListItems.Select(v => v.Data as Node).FirstOrDefault(x => x != null && x.Name == "file"));
				Assert.NotNull(n);
				Assert.Equal("notitie.txt", n.GetAttribute("name"));
				// Read back by the path the file manager copies it from.
				Assert.Equal(data, ui.Invoke(() => ui.App.Administratie.LoadFile("DB.admin://" + n.GetAttribute("dir") + "\\" + n.GetAttribute("name"))));
			});
		}

		[Fact]
		public void AuditfileThatCannotBeWrittenClosesItsProgress()
		{
			UiFixture.Run(ui =>
			{
				ui.NewAdministratie("Proef");
				ui.Invoke(() => ui.App.Administratie.Boekjaar.SetActiefBoekjaar(ui.App.Administratie.Boekjaar.CreateBoekjaar(2020)));
				Form f = ui.Open(FormKeys.AuditExport);
				// The target sits in a subfolder the test never creates, so writing the audit file
				// is expected to fail.
				ui.Invoke(() => UiFixture.Find<TextBox>(f).Text = Path.Combine(ui.Folder, "geen-map", "audit.xaf"));
				ui.Click(f, "Exporteren");
				Form fout = ui.WaitFor(() => UiFixture.Window<Renterel.Forms.UtilForms.dlgErrorMessage>());
				// By the time the error dialog is shown, no progress window may still be open.
				Assert.Null(ui.Invoke(() => UiFixture.Window<Renterel.Forms.dlgProgress>()));
				ui.Click(fout, "OK");
			});
		}

		[Fact]
		public void BankImportRefusesAnUnknownAccountInAnyRow()
		{
			UiFixture.Run(ui =>
			{
				ui.NewAdministratie("Proef");
				Renterel.Forms.Telebankieren.frmImport f = ui.Invoke(() =>
				{
					var a = ui.App.Administratie;
					a.Boekjaar.SetActiefBoekjaar(a.Boekjaar.CreateBoekjaar(2020));
					// Account 1100 is created so the first mapping row is valid, which makes the
					// second row, with 9999, the only cause of the refusal.
					TestAdmin.Kaart(a, "1100", "Bank", CommonTypes.RekeningkaartType.KBG, 0, CommonTypes.BalansVW.Balans);
					BankSettings bs = a.BankSettings.CreateEmptyItem();
					bs.Name = "Bank";
					bs.FileType = "MT940ING";
					bs.FileName = Path.Combine(ui.Folder, "bank.sta");
					// The second row names an account that does not exist.
					bs.Rek = new Document("<rekmapping><mapping rek=\"NL01BANK\" mut=\"1100\"/><mapping rek=\"NL02BANK\" mut=\"9999\"/></rekmapping>");
					var s = new Renterel.Forms.Telebankieren.frmImport();
					s.Init(bs);
					s.Show();
					return s;
				});
				ui.Click(f, "Start import");
				Form msg = ui.WaitFor(() => UiFixture.Window<Renterel.Forms.UtilForms.dlgMessageBox>());
				// bs was never inserted, so the count stays 0 only if the refused import stored no
				// settings.
				Assert.Equal(0, ui.App.Administratie.BankSettings.LoadAll().Count);
				ui.Click(msg, "OK");
			});
		}

		[Fact]
		public void TemplateHelpListsBankmutatieCodes()
		{
			UiFixture.Run(ui =>
			{
				// The "bankmutatie" argument selects which template type the help screen lists.
				ui.Invoke(() => ui.MainForm.BeginInvoke(new MethodInvoker(() => ui.FormManager.OpenForm(new FormKey(FormKeys.TemplateHelp), "bankmutatie", true))));
				frmTemplateHelp help = ui.WaitFor(() => UiFixture.Window<frmTemplateHelp>());
				string[] codes = ui.Invoke(() => UiFixture.Find<HierarchicalGrid>(help).ListItems.Select(v => v.Data).OfType<TemplateHelpItem>().Select(i => i.Code).ToArray());
				XmlDocument xml = new XmlDocument();
				xml.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", "templatecodes.xml"));
				// Expected codes are the name attributes under the bankmutatie type in
				// templatecodes.xml, sorted case-insensitively; the grid must show the same codes
				// in the same order.
				string[] expected = xml.SelectNodes("codes/type[@name='bankmutatie']/code/@name").Cast<XmlNode>().Select(a => a.Value).OrderBy(c => c, StringComparer.OrdinalIgnoreCase).ToArray();
				Assert.NotEmpty(expected);
				Assert.Equal(expected, codes);
				ui.Invoke(() => help.Close());
			});
		}
	

		[Fact]
		public void ArtikelEtiketTakesOneLineAfterAnother()
		{
			UiFixture.Run(ui =>
			{
				ui.NewAdministratie("Proef");
				ui.Invoke(() =>
				{
					foreach(string nummer in new[] { "A1", "A2" })
					{
						Artikel art = ui.App.Administratie.Artikelen.CreateEmptyItem();
						art.Nummer = nummer;
						art.Omschrijving = "Artikel " + nummer;
						ui.App.Administratie.Artikelen.Insert(art);
					}
				});
				Form etiket = ui.Open(FormKeys.ArtikelEtiket);
				// A1 entered again on a third line keeps the first line's quantity.
				foreach(string[] regel in new[] { new[] { "A1", "2" }, new[] { "A2", "2" }, new[] { "A1", "1" } })
					ui.Invoke(() =>
					{
						EditPanel ep = UiFixture.Find<EditPanel>(etiket);
						// Both input fields must be enabled again before each new line is typed,
						// which shows the previous line was finished.
						Assert.True(ep.Controls.Find("nummer", true)[0].Enabled && ep.Controls.Find("bestelaantal", true)[0].Enabled);
						ep.SetFieldValue("nummer", regel[0]);
						ep.SetFieldValue("bestelaantal", regel[1]);
						// Enter in the last field finishes the line.
						typeof(EditPanel).GetMethod("OnEditPanelFinished", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ep, null);
					});
				// Each of the three entered lines, including the repeated A1, adds its own grid
				// row.
				Assert.Equal(3, ui.Invoke(() => UiFixture.Find<HierarchicalGrid>(etiket).ItemCount));
				// The total is the sum of the entered quantities, 2 + 2 + 1 = 5; the label is
				// located by that text and its Text is checked.
				Assert.Equal("Totaal aantal etiketten: 5", ui.Invoke(() => UiFixture.Find<Label>(etiket, "Totaal aantal etiketten: 5").Text));
			});
		}

		[Fact]
		public void RepairScreenShowsEveryButton()
		{
			UiFixture.Run(ui =>
			{
				ui.NewAdministratie("Proef");
				ui.Invoke(() =>
				{
					// Menu texts are matched with their mnemonic ampersand included.
					ToolStripMenuItem beheer = ui.MainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First(i => i.Text == "B&eheer");
					ToolStripItem repair = beheer.DropDownItems.Cast<ToolStripItem>().First(i => i.Text.StartsWith("&Database"));
					// PerformClick is queued because the click opens the repair window.
					ui.MainForm.BeginInvoke(new MethodInvoker(repair.PerformClick));
				});
				frmRepairDB frm = ui.WaitFor(() => UiFixture.Window<frmRepairDB>());
				// Each button's rectangle goes through screen coordinates into the form's client
				// coordinates, so buttons nested in panels are compared in one coordinate system.
				Rectangle[] knoppen = ui.Invoke(() => AllButtons(frm).Select(b => frm.RectangleToClient(b.RectangleToScreen(b.ClientRectangle))).ToArray());
				Rectangle client = ui.Invoke(() => frm.ClientRectangle);
				// The count includes every button found at any nesting depth.
				Assert.Equal(13, knoppen.Length);
				foreach(Rectangle r in knoppen)
				{
					Assert.True(client.Contains(r), r + " outside " + client);
					// r always intersects itself, so exactly one match means no other button
					// overlaps it.
					Assert.Single(knoppen, o => o.IntersectsWith(r));
				}
				ui.Click(frm, "Sluiten");
				ui.WaitFor(() => !frm.Visible);
			});
		}

		static Button[] AllButtons(Control c)
		{
			// Returns the buttons directly inside c, then recurses into every child control,
			// buttons included, collecting buttons at any depth.
			return c.Controls.OfType<Button>().Concat(c.Controls.Cast<Control>().SelectMany(AllButtons)).ToArray();
		}
	

		[Fact]
		public void DocumentScreensAskForABoekjaarFirst()
		{
			UiFixture.Run(ui =>
			{
				ui.NewAdministratie("Proef");
				// The year is created without the SetActiefBoekjaar call used in the other tests,
				// and each document screen is expected to open the chooser first.
				ui.Invoke(() => ui.App.Administratie.Boekjaar.CreateBoekjaar(2020));
				Func<FormKeys, Form> open = key =>
				{
					ui.Invoke(() => ui.MainForm.BeginInvoke(new MethodInvoker(() => ui.FormManager.OpenForm(new FormKey(key)))));
					// open returns the boekjaar chooser rather than the document screen, which
					// must not exist yet.
					return ui.WaitFor(() => UiFixture.Window<Renterel.Forms.Boekjaar.frmSetActief>());
				};
				// Annuleren in the chooser opens nothing.
				foreach(FormKeys key in new[] { FormKeys.Factuur, FormKeys.Order, FormKeys.Inkoop, FormKeys.Bon })
				{
					Form kies = open(key);
					ui.Click(kies, "Annuleren");
					ui.WaitFor(() => !kies.Visible);
					// The document window base class is checked, so none of the four screens may
					// have opened after Annuleren.
					Assert.Null(ui.Invoke(() => UiFixture.Window<Renterel.Forms.Factuur.frmFactuurBase>()));
				}
				// The boekjaar chosen there becomes active and the invoice opens on it.
				Form chooser = open(FormKeys.Factuur);
				// Row 0 is expected to be the 2020 year, the only one this test creates.
				ui.Invoke(() => UiFixture.Find<HierarchicalGrid>(chooser).SetSelectedIndex(0));
				ui.Click(chooser, "OK");
				Assert.NotNull(ui.WaitFor(() => UiFixture.Window<Renterel.Forms.Factuur.frmFactuur>()));
				Assert.Equal(2020, ui.App.Administratie.Boekjaar.ActiefBoekjaar.Jaar);
			});
		}
	}
}
