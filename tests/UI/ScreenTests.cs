using System;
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
					string[] l = UiFixture.Find<HierarchicalGrid>(lijst).ListItems.Where(v => v.Data is int).Select(v => ui.App.Administratie.DebCred.Select((int)v.Data).Naam).ToArray();
					return l.Length == 2 ? l : null;
				});
				Assert.Equal(new[] { "Jansen BV", "Pietersen" }, namen.OrderBy(x => x));

				frmZoekDeb zoek = ui.Invoke(() => new frmZoekDeb());
				ui.Invoke(() => { zoek.Init(); ui.MainForm.BeginInvoke(new MethodInvoker(() => zoek.ShowDialog(ui.MainForm))); });
				ui.WaitFor(() => zoek.Visible);
				ui.Invoke(() => UiFixture.Find<EditPanel>(zoek).SetFieldValue("smart", "jans"));
				ui.Click(zoek, "Zoeken");
				ui.WaitFor(() => UiFixture.Find<HierarchicalGrid>(zoek).ItemCount == 1);
				ui.Click(zoek, "OK");
				ui.WaitFor(() => !zoek.Visible);
				Assert.Equal("Jansen BV", ((DebCred)zoek.SelectedItem).Naam);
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
				int kies = ui.App.Administratie.Boekjaar.ActiefBoekjaar != null && ui.App.Administratie.Boekjaar.ActiefBoekjaar.Jaar == 2023 ? 2024 : 2023;
				Form lijst = ui.Open(FormKeys.BoekjaarLijst);
				ui.Invoke(() =>
				{
					HierarchicalGrid grid = UiFixture.Find<HierarchicalGrid>(lijst);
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
				Assert.Equal(new[] { "EUR", "USD" }, ui.App.Administratie.Valuta.Valutas.Cast<Valuta>().Select(v => v.Code3).OrderBy(c => c));

				Form beheer = ui.Open(FormKeys.ValutaBeheer);
				ui.Click(beheer, "Koers wijzigen");
				Form koers = ui.WaitFor(() => UiFixture.Window<frmXchRate>());
				ui.Invoke(() =>
				{
					koers.Controls.OfType<ComboBox>().First().SelectedItem = "USD";
					UiFixture.Find<TextBox>(koers).Text = "0" + ui.App.BusinessLayer.DataFormat.DecimalSeparator + "9";
				});
				ui.Click(koers, "OK");
				ui.WaitFor(() => !koers.Visible);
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
				Node n = ui.Invoke(() => UiFixture.Find<HierarchicalGrid>(fm).ListItems.Select(v => v.Data as Node).FirstOrDefault(x => x != null && x.Name == "file"));
				Assert.NotNull(n);
				Assert.Equal("notitie.txt", n.GetAttribute("name"));
				// Read back by the path the file manager copies it from.
				Assert.Equal(data, ui.Invoke(() => ui.App.Administratie.LoadFile("DB.admin://" + n.GetAttribute("dir") + "\\" + n.GetAttribute("name"))));
			});
		}

		[Fact]
		public void TemplateHelpListsBankmutatieCodes()
		{
			UiFixture.Run(ui =>
			{
				ui.Invoke(() => ui.MainForm.BeginInvoke(new MethodInvoker(() => ui.FormManager.OpenForm(new FormKey(FormKeys.TemplateHelp), "bankmutatie", true))));
				frmTemplateHelp help = ui.WaitFor(() => UiFixture.Window<frmTemplateHelp>());
				string[] codes = ui.Invoke(() => UiFixture.Find<HierarchicalGrid>(help).ListItems.Select(v => v.Data).OfType<TemplateHelpItem>().Select(i => i.Code).ToArray());
				XmlDocument xml = new XmlDocument();
				xml.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", "templatecodes.xml"));
				string[] expected = xml.SelectNodes("codes/type[@name='bankmutatie']/code/@name").Cast<XmlNode>().Select(a => a.Value).OrderBy(c => c, StringComparer.OrdinalIgnoreCase).ToArray();
				Assert.NotEmpty(expected);
				Assert.Equal(expected, codes);
				ui.Invoke(() => help.Close());
			});
		}
	}
}
