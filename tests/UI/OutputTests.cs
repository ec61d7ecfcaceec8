using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using CommonTypes;
using CommonTypes.Entities;
using iTextSharp.text.pdf;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Renterel.Controls;
using Renterel.Forms.DebiteurCrediteur;
using Renterel.Forms.Management.Templates;
using Renterel.Forms.UtilForms;
using Xunit;
using PrinterSelection = Renterel.Controls.RenterelForm.PrinterSelection;

namespace Renterel.Tests
{
	/// <summary>
	/// Each output kind through RenterelForm.Print as the Debiteuren screen's print button calls
	/// it, with the template chosen in the template dialog as the user does.
	/// </summary>
	public class OutputTests
	{
		static readonly string[] Namen = { "Jansen BV", "Pietersen" };
		const string Etiketten = "Adresetiketten 3x8 (70x37 mm)", Lijst = "Debiteuren/crediteuren (Excel/CSV)";

		/// <summary>The Debiteuren screen naming its files in Map after the first record's naam, as screens with automatic file names do.</summary>
		class Debiteuren : frmDebiteur
		{
			public string Map = "", Code = "naam";
			protected override string AutoFileNamePath { get { return Map; } }
			protected override string AutoFileNameCode { get { return Code; } }
		}

		/// <summary>Two debiteuren in Utrecht, loaded as the screen loads them; the screen and its list.</summary>
		static Debiteuren Start(UiFixture ui, out DebCredCollection data)
		{
			ui.NewAdministratie("Proef");
			DebCredCollection list = null;
			Debiteuren scherm = ui.Invoke(() =>
			{
				foreach(string naam in Namen)
				{
					DebCred d = ui.App.Administratie.DebCred.CreateEmptyItem();
					d.Code = new B36(ui.App.Administratie.DebCred.GetFreeDebNummer());
					d.Type = (int)DebCredType.Debiteur;
					d.Naam = naam;
					ui.App.Administratie.DebCred.FromDisplayString(d, "adresvestiging.plaats", "Utrecht");
					Assert.True(ui.App.Administratie.DebCred.Insert(d).Success);
				}
				list = ui.App.Administratie.DebCred.LoadDebiteur(null, null);
				Debiteuren f = new Debiteuren { Map = ui.Folder };
				f.Init();
				f.Show();
				return f;
			});
			data = list;
			return scherm;
		}

		/// <summary>
		/// Print(output) as PrintList calls it, run after this call returns; template is picked in
		/// the template dialog, the dialog after an export is closed; "True" when output was made.
		/// </summary>
		static string Print(UiFixture ui, RenterelForm scherm, PrinterSelection output, BaseEntityCollection data, string template, Action answer = null, string soort = "debcred")
		{
			string done = null;
			ui.Invoke(() => ui.MainForm.BeginInvoke(new MethodInvoker(() => done = scherm.Print(output, soort, data, soort).ToString())));
			KiesTemplate(ui, template);
			if(answer != null)
				answer();
			return ui.WaitFor(() => done);
		}

		/// <summary>Picks template in the template dialog that output opens, and confirms it.</summary>
		static void KiesTemplate(UiFixture ui, string template)
		{
			dlgPrintTemplate dlg = ui.WaitFor(() => UiFixture.Window<dlgPrintTemplate>());
			ui.Invoke(() =>
			{
				ListBox l = UiFixture.Find<ListBox>(dlg);
				l.SelectedItem = l.Items.Cast<Template>().First(t => t.Naam == template);
			});
			ui.Click(dlg, "OK");
		}

		static void CloseExport(UiFixture ui)
		{
			ui.Click(ui.WaitFor(() => UiFixture.Window<dlgOpenExport>()), "Annuleren");
		}

		/// <summary>The rows of the list template debcred-xls.xml for data.</summary>
		static string[][] Rows(DebCredCollection data)
		{
			return new[] { new[] { "Nummer", "Naam", "Adres", "Postcode", "Plaats" } }.Concat(data.Cast<DebCred>().Select(d => new[] { d.Code.ToString(), d.Naam, "", "", "Utrecht" })).ToArray();
		}

		static string Run(string file, string args)
		{
			ProcessStartInfo psi = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true };
			using(Process p = Process.Start(psi))
			{
				string s = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return s;
			}
		}

		[Fact]
		public void PdfHoldsTheNames()
		{
			UiFixture.Run(ui =>
			{
				DebCredCollection data;
				Debiteuren scherm = Start(ui, out data);
				Assert.Equal("True", Print(ui, scherm, PrinterSelection.Pdf, data, Etiketten, () => CloseExport(ui)));
				foreach(string naam in Namen)
					Assert.Contains(naam, PdfText(Path.Combine(ui.Folder, data[0].Naam + ".pdf")));
			});
		}

		/// <summary>The text shown by the page contents: the strings of their text operators.</summary>
		static List<string> PdfText(string file)
		{
			PdfReader r = new PdfReader(file);
			List<string> text = new List<string>();
			for(int p = 1; p <= r.NumberOfPages; p++)
			{
				PrTokeniser t = new PrTokeniser(r.GetPageContent(p));
				while(t.NextToken())
					if(t.TokenType == PrTokeniser.TK_STRING)
						text.Add(t.StringValue);
			}
			r.Close();
			return text;
		}

		[Fact]
		public void UnsavedInvoicePdfShowsTheLineAmount()
		{
			UiFixture.Run(ui =>
			{
				DebCredCollection data;
				Debiteuren scherm = Start(ui, out data);
				scherm.Code = "debiteur.naam";
				// 10 x 2,50 on an invoice not yet saved, as frmFactuur.GeneratePdf hands it on.
				Assert.Equal("True", Print(ui, scherm, PrinterSelection.Pdf, Document(ui, data, FactuurType.Normal), "Factuur", () => CloseExport(ui), "factuur"));
				// The line, the total excl. BTW and the total.
				Assert.Equal(3, PdfText(Path.Combine(ui.Folder, data[0].Naam + ".pdf")).Count(x => x == "25,00"));
			});
		}

		/// <summary>An invoice or order of 10 x 2,50 for the first debiteur, not yet saved.</summary>
		static FactuurCollection Document(UiFixture ui, DebCredCollection data, int type)
		{
			return ui.Invoke(() =>
			{
				var a = ui.App.Administratie;
				Factuur f = a.Facturen.CreateEmptyItem(2020, type);
				f.Debiteur = data[0].Clone();
				FactuurRegel regel = a.FactuurRegels.CreateEmptyItem();
				a.FactuurRegels.FromDisplayString(regel, "omschrijving", "Brood");
				a.FactuurRegels.FromDisplayString(regel, "aantal", "10");
				a.FactuurRegels.FromDisplayString(regel, "prijs", new Money(2.5M).ToString(ui.App.BusinessLayer.DataFormat));
				a.Facturen.AddLine(regel, f);
				return new FactuurCollection(f);
			});
		}

		[Fact]
		public void InvoiceToExcelAndOrderToCsvHoldLinesAndTotals()
		{
			UiFixture.Run(ui =>
			{
				DebCredCollection data;
				Debiteuren scherm = Start(ui, out data);
				scherm.Code = "debiteur.naam";
				Assert.Equal("True", Print(ui, scherm, PrinterSelection.Excel, Document(ui, data, FactuurType.Normal), "Factuur (Excel/CSV)", () => CloseExport(ui), "factuur"));
				List<string> cellen = new List<string>();
				using(FileStream fs = System.IO.File.OpenRead(Path.Combine(ui.Folder, data[0].Naam + ".xls")))
					foreach(IRow row in new HSSFWorkbook(fs).GetSheetAt(0))
						cellen.Add(string.Join("|", row.Cells.Select(c => c.ToString())));
				Assert.Contains("Naam|" + data[0].Naam, cellen);
				Assert.Contains("Brood|10|2.5|25", cellen);
				Assert.Contains("Totaal|||25", cellen);

				Assert.Equal("True", Print(ui, scherm, PrinterSelection.Csv, Document(ui, data, FactuurType.Order), "Order (Excel/CSV)", () => CloseExport(ui), "factuur"));
				string[] regels = System.IO.File.ReadAllLines(Path.Combine(ui.Folder, data[0].Naam + ".csv"));
				Assert.Contains("Brood;10,00;2,50;25,00", regels);
				Assert.Contains("Totaal;;;25,00", regels);
			});
		}

		[Fact]
		public void ExcelHasTheRows()
		{
			UiFixture.Run(ui =>
			{
				DebCredCollection data;
				Debiteuren scherm = Start(ui, out data);
				Assert.Equal("True", Print(ui, scherm, PrinterSelection.Excel, data, Lijst, () => CloseExport(ui)));
				List<string[]> rows = new List<string[]>();
				using(FileStream fs = System.IO.File.OpenRead(Path.Combine(ui.Folder, data[0].Naam + ".xls")))
				{
					HSSFWorkbook wb = new HSSFWorkbook(fs);
					for(int s = 0; s < wb.NumberOfSheets; s++)
						foreach(IRow row in wb.GetSheetAt(s))
							rows.Add(Enumerable.Range(0, Math.Max(0, (int)row.LastCellNum)).Select(i => row.GetCell(i) == null ? "" : row.GetCell(i).ToString()).ToArray());
				}
				Assert.Equal(Rows(data), rows.ToArray());
			});
		}

		[Fact]
		public void CsvHasTheRows()
		{
			UiFixture.Run(ui =>
			{
				DebCredCollection data;
				Debiteuren scherm = Start(ui, out data);
				Assert.Equal("True", Print(ui, scherm, PrinterSelection.Csv, data, Lijst, () => CloseExport(ui)));
				string[][] rows = System.IO.File.ReadAllLines(Path.Combine(ui.Folder, data[0].Naam + ".csv")).Select(l => l.Split(';')).ToArray();
				Assert.Equal(Rows(data), rows);
			});
		}

		[Fact]
		public void PreviewRendersItsPages()
		{
			UiFixture.Run(ui =>
			{
				DebCredCollection data;
				Debiteuren scherm = Start(ui, out data);
				Assert.Equal("True", Print(ui, scherm, PrinterSelection.Preview, data, Etiketten));
				frmPrintPreview preview = ui.WaitFor(() => UiFixture.Window<frmPrintPreview>());
				int pages = ui.Invoke(() => preview.reportView1.PageCount);
				Assert.True(pages > 0);
				Assert.Equal(pages, ui.Invoke(() => preview.cboPages.Items.Count));
				// The first page as the view paints it has more than its white ground and frame.
				int ink = ui.Invoke(() =>
				{
					Control v = preview.reportView1;
					using(Bitmap b = new Bitmap(v.Width, v.Height))
					{
						v.DrawToBitmap(b, new Rectangle(0, 0, v.Width, v.Height));
						int n = 0;
						for(int x = 2; x < b.Width - 2; x++)
							for(int y = 2; y < b.Height - 2; y++)
								if(b.GetPixel(x, y).GetBrightness() < 0.5f)
									n++;
						return n;
					}
				});
				Assert.True(ink > 0, "blank page");
			});
		}

		[Fact]
		public void PrinterJobReachesThePrinter()
		{
			UiFixture.Run(ui =>
			{
				DebCredCollection data;
				Debiteuren scherm = Start(ui, out data);
				// The printer for this kind of template, as frmPrintTemplates sets it.
				ui.Invoke(() => ui.App.Administratie.Settings.SetPrinter(TemplateType.DebCred, "PDF"));
				Func<string, int> lastJob = which => Regex.Matches(Run("lpstat", "-W " + which + " -o PDF"), @"^PDF-(\d+)", RegexOptions.Multiline).Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).DefaultIfEmpty(0).Max();
				int before = lastJob("all");
				Assert.Equal("True", Print(ui, scherm, PrinterSelection.Printer, data, Etiketten, () =>
				{
					// The print dialog of the system offers the printer; it is confirmed.
					Form dlg = ui.WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal && !(f is dlgPrintTemplate)));
					ui.Click(dlg, "OK");
				}));
				for(int i = 0; i < 120 && lastJob("completed") <= before; i++)
					Thread.Sleep(500);
				Assert.True(lastJob("completed") > before, "no job after PDF-" + before + " completed:\n" + Run("lpstat", "-W all -l -o PDF"));
			});
		}
	

		/// <summary>The ledger inquiry with its search and output buttons.</summary>
		class Kaarten : Renterel.Forms.Rapport.frmOpvragenRekeningkaart
		{
			public void Zoek() { Search(); }
			public void Uitvoer(PrinterSelection output) { if(output == PrinterSelection.Csv) cmdCsv_Click(this, EventArgs.Empty); else cmdPdf_Click(this, EventArgs.Empty); }
		}

		/// <summary>The report inquiry with its search and the reports its output buttons print.</summary>
		class RapportScherm : Renterel.Forms.Rapport.frmOpvragenRapporten
		{
			public void Zoek() { Search(); }
			public Rapport[] Gemaakt { get { return ((IEnumerable<Rapport>)Rapporten).ToArray(); } }
		}

		[Fact]
		public void LedgerInquiryToCsvAndPdfHoldsTheEntries()
		{
			UiFixture.Run(ui =>
			{
				ui.NewAdministratie("Proef");
				Kaarten scherm = ui.Invoke(() =>
				{
					var a = ui.App.Administratie;
					a.Boekjaar.SetActiefBoekjaar(a.Boekjaar.CreateBoekjaar(2020));
					TestAdmin.Kaart(a, "1000", "Kas", RekeningkaartType.KBG, 0, BalansVW.Balans);
					TestAdmin.Kaart(a, "8000", "Omzet", RekeningkaartType.Verkoop, 0, BalansVW.VerliesWinst);
					TestAdmin.Boek(a, "1000", "8000", "15-01-2020", "121", "D", "Kasverkoop", "absbtw", "0");
					// Files named after the first card's code in Folder, as set under the administratie's automatic file names.
					a.Settings.SetSetting("autonamerekdir", ui.Folder);
					a.Settings.SetSetting("autonamerekcode", "code");
					Kaarten k = new Kaarten();
					k.Init();
					k.Show();
					k.Zoek();
					return k;
				});
				foreach(PrinterSelection output in new[] { PrinterSelection.Csv, PrinterSelection.Pdf })
				{
					ui.Invoke(() => ui.MainForm.BeginInvoke(new MethodInvoker(() => scherm.Uitvoer(output))));
					KiesTemplate(ui, output == PrinterSelection.Csv ? "Rekeningkaart (Excel/CSV)" : "Rekeningkaart");
					CloseExport(ui);
				}
				string[] csv = Directory.GetFiles(ui.Folder, "*.csv").SelectMany(System.IO.File.ReadAllLines).ToArray();
				Assert.Contains("2020-01-15;0;Kasverkoop;121,00", csv);
				Assert.Contains("Kasverkoop", string.Join(" ", PdfText(Directory.GetFiles(ui.Folder, "*.pdf").Single())));

				// The report inquiry prints the reports of its last search, not those of an earlier one.
				RapportScherm rapporten = ui.Invoke(() => { RapportScherm r = new RapportScherm(); r.Init(); r.Show(); r.Zoek(); return r; });
				Rapport[] eerste = rapporten.Gemaakt;
				ui.Invoke(() => rapporten.Zoek());
				Assert.NotEmpty(eerste);
				Assert.Empty(rapporten.Gemaakt.Intersect(eerste));
			});
		}
	}
}
