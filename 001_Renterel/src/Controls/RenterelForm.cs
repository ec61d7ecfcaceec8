using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using CommonTypes.Printing;
using MelriNor.Data;
using MelriNor.Xml;

using Renterel.BusinessLayer.Report;
using Renterel.Forms.UtilForms;
using Renterel.Printing;
using Renterel.Report;
using Renterel.Utils;

namespace Renterel.Controls
{
	/// <summary>
	/// Base of the program's screens: size, position and column widths kept in the master
	/// settings, grid and edit definitions from Templates/Forms.xml, and printing through a
	/// report template to printer, PDF, preview or spreadsheet.
	/// </summary>
	public class RenterelForm : Form
	{
		public enum PrinterSelection { Printer, Pdf, Preview, PreviewDev, Excel, Csv, EMail, Text }

		/// <summary>
		/// Column widths by column name, loaded by LoadState and saved by SaveState.
		/// </summary>
		public CaseInsensitiveDictionary<int> ColumnWidths = new CaseInsensitiveDictionary<int>();
		private Document formState;
		private string stateKey;

		/// <summary>
		/// A button that sizes to its text and runs click when pressed.
		/// </summary>
		internal static Button Knop(string text, EventHandler click)
		{
			Button b = new Button { Text = text, AutoSize = true };
			b.Click += click;
			return b;
		}

		/// <summary>
		/// Fills the screen; FormManager calls it after creating the form.
		/// </summary>
		public virtual void Init()
		{
		}

		#region form state
		/// <summary>
		/// Reads the stored state of key; it is saved again under that key when the form closes.
		/// </summary>
		public void LoadState(string key)
		{
			stateKey = key;
			formState = App.Current.BusinessLayer.Master.Settings.LoadFormState("formstate_" + key);
			ColumnWidths = new CaseInsensitiveDictionary<int>();
			foreach (Node n in formState.SelectNodes("formstate/column"))
				ColumnWidths[n.GetAttribute("name")] = n.GetAttributeInt("width");
		}

		/// <summary>
		/// Puts the form at its stored place and size, if any were stored.
		/// </summary>
		public void ApplyFormState()
		{
			if (formState == null)
				return;
			Node n = formState.SelectSingleNode("formstate");
			if (n.GetInt("@width") > 0 && n.GetInt("@height") > 0)
			{
				StartPosition = FormStartPosition.Manual;
				Location = new Point(n.GetInt("@x"), n.GetInt("@y"));
				Size = new Size(n.GetInt("@width"), n.GetInt("@height"));
			}
			if (n.GetBool("@maximized", false))
				WindowState = FormWindowState.Maximized;
		}

		public void SaveState(string key)
		{
			Document d = new Document("<formstate/>");
			Node n = d.SelectSingleNode("formstate");
			Rectangle r = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
			n.SetAttributeInt("x", r.X);
			n.SetAttributeInt("y", r.Y);
			n.SetAttributeInt("width", r.Width);
			n.SetAttributeInt("height", r.Height);
			n.SetAttribute("maximized", WindowState == FormWindowState.Maximized ? "true" : "false");
			if (ColumnWidths != null)
			{
				foreach (KeyValuePair<string, int> kvp in ColumnWidths)
				{
					Node c = n.AppendChild("column");
					c.SetAttribute("name", kvp.Key);
					c.SetAttributeInt("width", kvp.Value);
				}
			}
			App.Current.BusinessLayer.Master.Settings.SaveFormState("formstate_" + key, d);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (stateKey != null && WindowState != FormWindowState.Minimized)
				SaveState(stateKey);
			base.OnFormClosed(e);
		}

		/// <summary>
		/// Remembers a width the user gave a grid column.
		/// </summary>
		protected void dataGrid1_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
			ListView lv = sender as ListView;
			if (lv == null || e.ColumnIndex >= lv.Columns.Count || string.IsNullOrEmpty(lv.Columns[e.ColumnIndex].Name))
				return;
			if (ColumnWidths == null)
				ColumnWidths = new CaseInsensitiveDictionary<int>();
			ColumnWidths[lv.Columns[e.ColumnIndex].Name] = lv.Columns[e.ColumnIndex].Width;
		}
		#endregion

		#region Forms.xml
		/// <summary>
		/// forms/form[@name=form]/grid[@name=grid], or null.
		/// </summary>
		protected Node GetGridDef(string form, string grid)
		{
			return App.Current.LoadSystemFormsXml().SelectSingleNode("forms/form[@name='" + form + "']/grid[@name='" + grid + "']");
		}

		/// <summary>
		/// The grid definition with, when useCustom is set and the user chose columns for
		/// customKey (frmCustomColumns), those columns in place of the grid's own.
		/// </summary>
		protected virtual Node GetGridDef(string form, string grid, bool useCustom, string customKey)
		{
			Node def = GetGridDef(form, grid);
			if (!useCustom || def == null)
				return def;
			string cols = App.Current.Administratie.Settings.GetSetting(CustomColumnsSetting(form, customKey));
			if (cols.Length > 0)
			{
				Node fields = def.SelectOrCreateElement("fields");
				Node oldFields = fields.Clone();
				fields.RemoveAll();
				foreach (string name in cols.Split(','))
				{
					// A column of the grid keeps its own attributes; others fall back to form/fields.
					Node old = oldFields.SelectSingleNode(".//field[@name='" + name + "']");
					if (old != null)
						fields.AppendChild(old);
					else
						fields.AppendChild("field").SetAttribute("name", name);
				}
			}
			return def;
		}

		/// <summary>
		/// Administration setting that holds the chosen columns, comma separated.
		/// </summary>
		protected static string CustomColumnsSetting(string form, string customKey)
		{
			return "customcols_" + form + "_" + customKey;
		}

		/// <summary>
		/// forms/form[@name=form]/edit[@name='default'], or null.
		/// </summary>
		protected Node GetEditDef(string form)
		{
			return GetEditDef(form, "default");
		}

		protected Node GetEditDef(string form, string edit)
		{
			return App.Current.LoadSystemFormsXml().SelectSingleNode("forms/form[@name='" + form + "']/edit[@name='" + edit + "']");
		}
		#endregion

		public void HandleDBError(Exception ex)
		{
			App.Current.HandleDBError(ex);
		}

		/// <summary>
		/// A click on the column that is sorted on turns its direction; another column goes on top
		/// of the stack, ascending.
		/// </summary>
		public static void UpdateSortStack(DataGridBase grid, ClauseEntity ce, SortStack sorts, string name)
		{
			if (sorts.Count > 0 && sorts.Peek().Name == name)
			{
				OrderBy ob = sorts.Peek().OrderBy;
				ob.SortingOrder = ob.SortingOrder == Direction.Ascending ? Direction.Descending : Direction.Ascending;
			}
			else
			{
				SortStack.SortStackEntry[] old = sorts.ToArray();
				sorts.Clear();
				for (int i = old.Length - 1; i >= 0; i--)
					if (old[i].Name != name)
						sorts.Push(old[i]);
				sorts.Push(new SortStack.SortStackEntry(new OrderBy(ce, Direction.Ascending), name));
			}
			grid.SetSortState(sorts);
			grid.Invalidate();
		}

		#region printing
		/// <summary>
		/// Prints data (known in the template as dataKey) with a template of templateType
		/// ("factuur", "artikel", ...; the keys of AdminSettings). The user picks the template
		/// unless useDefaults is set and a preferred or default template exists; showSetDefault
		/// offers to make the choice the default. Returns true when output was made.
		/// </summary>
		public bool Print(PrinterSelection output, string dataKey, BaseEntityCollection data, string templateType, int copies = 1, bool useDefaults = false, bool showSetDefault = false, Template preferred = null)
		{
			TemplateType tt = App.Current.Administratie.Settings.KeyToTemplateType(templateType);
			Template t = preferred;
			if (t == null)
			{
				string def = App.Current.Administratie.Settings.GetDefaultPrintTemplate(tt);
				if (def.Length > 0)
					t = App.Current.Administratie.Templates.FindFromSource(def);
			}
			if (!useDefaults || t == null)
			{
				StringCollection targets = new StringCollection();
				switch (output)
				{
					case PrinterSelection.Pdf: targets.Add("pdf"); break;
					case PrinterSelection.Excel:
					case PrinterSelection.Csv: targets.Add("xls"); break;
					case PrinterSelection.Text: targets.Add("raw"); break;
					default: targets.Add("printer"); break;
				}
				TemplateSelectionResult res = App.Current.ShowTemplateSelectionDialog(tt, targets, t, this, showSetDefault, "");
				if (res == null)
					return false;
				t = res.Template;
				if (res.SetDefault)
					App.Current.Administratie.Settings.SetDefaultPrintTemplate(tt, t.Source);
			}
			copies = Math.Max(1, copies);
			string fileName = AutoFileName(data, output == PrinterSelection.Excel ? ".xls" : output == PrinterSelection.Csv ? ".csv" : output == PrinterSelection.Text ? ".txt" : ".pdf");

			if (output == PrinterSelection.PreviewDev)
			{
				frmPrintPreviewDev dev = new frmPrintPreviewDev();
				dev.DataKey = dataKey;
				dev.Data = data;
				dev.Template = t;
				dev.Copies = copies;
				dev.PrinterKey = templateType;
				dev.MdiParent = MdiParent;
				// Shown first: Reload closes the window again when there is nothing to print.
				dev.Show();
				dev.Reload(false, false);
				return !dev.IsDisposed;
			}

			PrintCmdList cmds = new PrintCmdList();
			ReportGenerator rg = App.Current.Administratie.CreateReportGenerator(App.Current.BusinessLayer);
			App.Current.OpenProgressFeedback("Bezig met genereren afdruk", true);
			try
			{
				if (!rg.LoadTemplate(t))
				{
					App.Current.ShowMessage("Afdruktemplate '" + t.Naam + "' kan niet gelezen worden", "Afdrukken", MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
					return false;
				}
				if (!DrawReport(dataKey, data, rg, cmds, false, false))
					return false;
			}
			finally
			{
				App.Current.CloseProgressFeedback();
				rg.Dispose();
			}
			cmds.MakeOneRun();

			IPrintEngine engine = null;
			switch (output)
			{
				case PrinterSelection.Preview:
					frmPrintPreview preview = new frmPrintPreview();
					preview.Template = t;
					preview.Copies = copies;
					preview.PrinterKey = templateType;
					preview.Commands = cmds;
					preview.AutoFilePath = fileName;
					preview.MdiParent = MdiParent;
					Repeat(cmds, copies).Play(preview);
					preview.NumberOfPages = preview.reportView1.PageCount;
					preview.reportView1.SetDisplaySize();
					preview.Show();
					return true;
				case PrinterSelection.Text:
					RenterelMemory text = new RenterelMemory(this);
					Repeat(cmds, copies).Play(text);
					if (fileName.Length == 0)
					{
						SaveFileDialog dlg = new SaveFileDialog();
						dlg.DefaultExt = "txt";
						dlg.Filter = "Tekst bestanden|*.txt|Alle bestanden|*.*";
						if (dlg.ShowDialog(this) == DialogResult.OK)
							fileName = dlg.FileName;
						dlg.Dispose();
					}
					if (fileName.Length > 0)
						System.IO.File.WriteAllText(fileName, text.sb.ToString(), System.Text.Encoding.Default);
					text.Dispose();
					return fileName.Length > 0;
				case PrinterSelection.Printer: engine = new RenterelPrinting2(this); break;
				case PrinterSelection.Pdf: engine = new RenterelPdf3(this); break;
				case PrinterSelection.Excel: engine = new ReportViewExcel(this); break;
				case PrinterSelection.Csv: engine = new ReportViewCsv(this); break;
				default: return false;
			}
			bool done = engine.InitializeEngine(templateType, copies, cmds, MdiParent, useDefaults, fileName);
			if (done)
				Repeat(cmds, copies).Play(engine.GetEngine(fileName));
			if (engine is IDisposable)
				((IDisposable)engine).Dispose();
			return done;
		}

		/// <summary>
		/// Folder for automatically named output files; empty: the user names the file.
		/// </summary>
		protected virtual string AutoFileNamePath
		{
			get { return ""; }
		}

		/// <summary>
		/// Field of the (first) printed record whose value names the output file.
		/// </summary>
		protected virtual string AutoFileNameCode
		{
			get { return ""; }
		}

		private string AutoFileName(BaseEntityCollection data, string extension)
		{
			string path = AutoFileNamePath;
			string code = AutoFileNameCode;
			if (path.Length == 0 || code.Length == 0 || data == null || data.Count == 0)
				return "";
			return System.IO.Path.Combine(path, Convert.ToString(data[0][code]) + extension);
		}

		/// <summary>
		/// E-mail output. Sending mail is switched off in this build (Renterel4Application.Betatest
		/// is false and there is no mail engine), so the user is told so.
		/// </summary>
		protected void CreateAndSendEmail(string dataKey, BaseEntityCollection data, string templateType)
		{
			App.Current.ShowMessage("Versturen per e-mail is in deze versie niet beschikbaar", "E-mail versturen", MessageBoxButtons.OK, MessageBoxIcon.Information, this);
		}

		/// <summary>
		/// The commands copies times over, as one run.
		/// </summary>
		private static PrintCmdList Repeat(PrintCmdList cmds, int copies)
		{
			if (copies <= 1)
				return cmds;
			PrintCmdList all = new PrintCmdList();
			for (int i = 0; i < copies; i++)
				all.cmds.AddRange(cmds.cmds);
			all.Medium = cmds.Medium;
			all.MakeOneRun();
			return all;
		}

		/// <summary>
		/// Lets the generator draw data into cmds; false when there is nothing to print or the
		/// user cancelled.
		/// </summary>
		protected bool DrawReport(string dataKey, BaseEntityCollection data, ReportGenerator rg, PrintCmdList cmds, bool grid, bool block)
		{
			if (data == null || data.Count == 0)
			{
				App.Current.ShowMessage("Er is niets om af te drukken", "Afdrukken", MessageBoxButtons.OK, MessageBoxIcon.Information, this);
				return false;
			}
			rg.SetDataSet(dataKey, data);
			return rg.Draw(cmds, App.Current.BusinessLayer.DataFormat, grid, block);
		}
		#endregion
	}
}
