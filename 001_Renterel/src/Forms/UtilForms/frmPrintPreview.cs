/*
 * A print preview form that receives a report's drawing calls through IReportView and forwards
 * each one unchanged to the embedded ReportView control, which stores and displays the pages. The
 * rendering engine is expected to call Init first, then StartPage, the drawing calls and EndPage
 * for each page, and finally Done. The toolbar lets the user zoom, move between pages, and print
 * or export a PDF; both outputs replay the stored Commands list through a newly created engine.
 * Reload and OpenEdit are empty virtual hooks. The grid and block toggles, the reload button and
 * F5 all call Reload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Renterel.Controls;
using Renterel.Controls.ReportView;

using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Interfaces;
using CommonTypes.Printing;

using Renterel.Printing;
using Renterel.BusinessLayer.Report;

namespace Renterel.Forms.UtilForms
{
    public partial class frmPrintPreview : RenterelForm, IReportView
    {
        /// <summary>
        /// Read by TestPrinter when the form is shown; a null or empty value skips the installation
        /// check.
        /// </summary>
        protected string DefaultPrinter;                //default printer
		/// <summary>
		/// Passed to InitializeEngine by both the print and the PDF handlers.
		/// </summary>
		public string PrinterKey;                       //suggestion for which template to use to print this report
        /// <summary>
        /// Replayed by cmdPrint_Click and cmdPdf_Click, so it must be set before either button is
        /// used.
        /// </summary>
        public PrintCmdList Commands;                   //report commands, typical for busines needs
        /// <summary>
        /// Its Naam sets the window title in Init, and its Target list picks the view's input unit
        /// in SetPreviewMode; null skips both.
        /// </summary>
        public Template Template;                       //the template we originally used for this report
        /// <summary>
        /// Above 1, print and PDF play a list that repeats every command Copies times; 0 or 1 plays
        /// Commands once.
        /// </summary>
        public int Copies;
        /// <summary>
        /// Passed to both InitializeEngine and GetEngine; empty by default.
        /// </summary>
        public string AutoFilePath = "";

        /// <summary>
        /// Dispose releases this container only when it is non-null.
        /// </summary>
        private IContainer components;

        //----------------------------------------------
        // ReportView controls
        //----------------------------------------------

		private ScrollablePanel panel1;
		/// <summary>
		/// Receives every forwarded drawing call and holds the pages, the zoom level and the
		/// zero-based ActivePage.
		/// </summary>
		public ReportView reportView1;
        public ToolStrip toolStrip1;
        public ToolStripButton cmdZoomIn;
        public ToolStripButton cmdZoomOut;
        public ToolStripLabel lblZoomLevel;
        public ToolStripSeparator toolStripSeparator1;
        public ToolStripLabel toolStripLabel2;
        public ToolStripSeparator toolStripSeparator2;
        public ToolStripButton cmdPrint;
        public ToolStripSeparator toolStripSeparator3;
        /// <summary>
        /// Holds 1-based page numbers as ints, while ActivePage is zero-based, so the handlers add
        /// or subtract 1.
        /// </summary>
        public ToolStripComboBox cboPages;
        /// <summary>
        /// This button and cmdEdit, cmdBlokElement and cmdGrid start disabled and hidden; they are
        /// public so other code can enable and show them.
        /// </summary>
        public ToolStripButton cmdReload;
        public ToolStripButton cmdEdit;
        private ToolStripButton cmdPdf;
        private ToolStripButton toolbtnPrevPage;
        private ToolStripButton toolbtnNextPage;        
        public ToolStripButton cmdBlokElement;
        public ToolStripButton cmdGrid;


        /// <summary>
        /// Created by this field initializer when the form is constructed, before the constructor
        /// body runs.
        /// </summary>
        protected ReportGenerator Report = Renterel.App.Current.Administratie.CreateReportGenerator(null);
        /// <summary>
        /// Write-only; it rebuilds the page list and sets which toolbar controls are enabled.
        /// </summary>
        public int NumberOfPages
        {
            set
            {
                // Clearing first keeps repeated assignments from adding duplicate page numbers.
                cboPages.Items.Clear();
                // For example, a value of 3 adds items 1, 2 and 3; zero or a negative value adds
                // nothing.
                for (int t = 1; t <= value; t++)
                {
                    cboPages.Items.Add(t);
                }

                // With no pages, navigation, zoom and print are disabled; the PDF button is left
                // as it is.
                if (cboPages.Items.Count == 0)
                {
                    //disable controls
                    cboPages.Enabled = false;
                    cmdPrint.Enabled = false;
                    cmdZoomIn.Enabled = false;
                    cmdZoomOut.Enabled = false;
                    toolbtnPrevPage.Enabled = false;
                    toolbtnNextPage.Enabled = false;
                    return;
                }
                else
                {
                    //enable controls
                    cboPages.Enabled = true;
                    cmdPrint.Enabled = true;
                    cmdZoomIn.Enabled = true;
                    cmdZoomOut.Enabled = true;
                    toolbtnPrevPage.Enabled = true;
                    toolbtnNextPage.Enabled = true;

                    // After Clear the index is -1, so selecting 0 raises SelectedIndexChanged,
                    // which sets the view to the first page.
                    cboPages.SelectedIndex = 0;
                    // With a single page the combo offers no choice and is disabled; the prev/next
                    // buttons stay enabled, but their bounds checks stop them from doing anything.
                    if (value == 1)
                        cboPages.Enabled = false;
                    else
                        cboPages.Enabled = true;
                }

            }
        }

        //---------------------------------
        //Constructors
        //---------------------------------

        public frmPrintPreview()
        {
            InitializeComponent();

            // Set after InitializeComponent, because the toolstrip must exist first.
            toolStrip1.Renderer = new RenterelToolstripRenderer();
        }

        /// <summary>
        /// increase the zoomlevel
        /// </summary>
        private void cmdZoomIn_Click(object sender, EventArgs e)
        {
            // ZoomIn returns the new percentage for the label; Invalidate(true) repaints the form
            // and its child controls.
            int z = reportView1.ZoomIn();
            lblZoomLevel.Text = z.ToString() + "%";
            this.Invalidate(true);
        }

        /// <summary>
        /// decrease the zoomlevel
        /// </summary>
        private void cmdZoomOut_Click(object sender, EventArgs e)
        {
            // ZoomOut likewise returns the resulting percentage shown in the label.
            int z = reportView1.ZoomOut();
            lblZoomLevel.Text = z.ToString() + "%";
            this.Invalidate(true);
        }

        private void cboPages_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The item is the boxed int added by NumberOfPages; for example, item 2 becomes
            // ActivePage 1.
            reportView1.ActivePage = (int)cboPages.SelectedItem - 1;
            reportView1.Invalidate(true);
        }

        private void toolbtnNextPage_Click(object sender, EventArgs e)
        {
            // With PageCount 3 the page only advances while ActivePage is below 2, so 2 is the
            // last index reached.
            if (reportView1.ActivePage < (reportView1.PageCount - 1))
            {
                reportView1.ActivePage++;
                // Keeps the combo in step; this also raises SelectedIndexChanged, which sets
                // ActivePage to the same value again.
                cboPages.SelectedItem = reportView1.ActivePage + 1;
                reportView1.Invalidate(true);
            }
        }

        private void toolbtnPrevPage_Click(object sender, EventArgs e)
        {
            // Stops at page index 0.
            if (reportView1.ActivePage > 0)
            {
                reportView1.ActivePage--;
                cboPages.SelectedItem = reportView1.ActivePage + 1;
                reportView1.Invalidate(true);
            }

        }

        /// Configure the output type from externally set target
        protected void SetPreviewMode()
        {
            // A null template, a null Target or an empty Target leaves InputUnit unchanged.
            if (Template != null)
                if (Template.Target != null)
                    if (Template.Target.Count > 0)
                    {
                        // Resets to NotSet so the first recognised target wins; for example,
                        // ["foo","pdf","xls"] skips foo, maps pdf to Milimeters and ignores xls.
                        // If no target is recognised, the unit stays NotSet.
                        reportView1.InputUnit = InputUnits.NotSet;
                        foreach (string target in Template.Target)
                        {
                            if (reportView1.InputUnit == InputUnits.NotSet)
                            {
                                switch (target)
                                {
                                    case "xls":
                                        reportView1.InputUnit = InputUnits.AutoSizeColumn;
                                        break;
                                    case "raw":
                                        reportView1.InputUnit = InputUnits.AbsoluteColumn;
                                        break;
                                    case "printer":
                                    case "pdf":
                                        reportView1.InputUnit = InputUnits.Milimeters;
                                        break;
                                }
                            }
                        }
                    }
        }

        /// <summary>
        /// Initialize the preview panel
        /// </summary>
        public virtual void Init(bool first, string title)
        {
            // The view is initialised before the title and input unit are set.
            reportView1.Init(first, title);

            if (Template != null)
            {
                // The title shows the template name only when Naam is non-empty.
                if (Template.Naam.Length > 0)
                    this.Text = "Print Preview: " + Template.Naam;
                else
                    this.Text = "Print Preview";

                // Runs after reportView1.Init, so a template with targets decides the input unit
                // over whatever Init left.
                SetPreviewMode();
            }
        }

        /// <summary>
        /// Called by the rendering engine when the document is complete.
        /// Finish the preview display
        /// </summary>
        public bool Done(bool last)
        {
            // Returns the view's result to the caller.
            return reportView1.Done(last);
        }


        /// <summary>
        /// This method and the drawing methods below it pass every argument unchanged to
        /// reportView1.
        /// </summary>
        public void StartPage(float PageCX, float PageCY, PageOrientation orientation, string title, string medium, Dictionary<string, string> attributes)
        {
            reportView1.StartPage(PageCX, PageCY, orientation, title, medium, attributes);
        }

        public void EndPage(string medium)
        {
            reportView1.EndPage(medium);
        }

        public void AddFont(int FontIndex, string Name, float Height, float Width, bool Bold, bool Italic, bool Underline, bool Strikethrough, string medium)
        {
            reportView1.AddFont(FontIndex, Name, Height, Width, Bold, Italic, Underline, Strikethrough, medium);
        }

        public void SetFont(int FontIndex, string medium)
        {
            reportView1.SetFont(FontIndex, medium);
        }

        public void TextOut(float x, float y, float cx, float cy, string align, Color color, string text, CommonTypes.Printing.TextFormatFlags tff, string dataType, Color bgColor, int colWidth, string medium, float rotate)
        {
            reportView1.TextOut(x, y, cx, cy, align, color, text, tff, dataType, bgColor, colWidth, medium, rotate);
        }

        public void DrawLine(float sx, float sy, float ex, float ey, Color color, float linewidth, string medium, bool dashed)
        {
            reportView1.DrawLine(sx, sy, ex, ey, color, linewidth, medium, dashed);
        }

        public void DrawCircle(float x, float y, float cx, float cy, Color color, string medium, float lineWidth, bool fill)
        {
            reportView1.DrawCircle(x, y, cx, cy, color, medium, lineWidth, fill);
        }

        public void FillRectangle(float x, float y, float cx, float cy, Color color, string medium)
        {
            reportView1.FillRectangle(x, y, cx, cy, color, medium);
        }

        public void DrawImage(float x, float y, float cx, float cy, string fileName, float sx, float sy, float scx, float scy, string medium, string align, bool keepAspectRatio)
        {
            reportView1.DrawImage(x, y, cx, cy, fileName, sx, sy, scx, scy, medium, align, keepAspectRatio);
        }

        public void DrawBarcode(float x, float y, float cx, float cy, string text, float sx, float sy, float scx, float scy,
                                string encoding, string medium)
        {
            reportView1.DrawBarcode(x, y, cx, cy, text, sx, sy, scx, scy, encoding, medium);
        }

        public void SetPrinter(string name)
        {
            reportView1.SetPrinter(name);
        }

        //  Printing calls
        public string Medium
        {
            // A fixed medium name; it matches the "printer" target that SetPreviewMode maps to
            // millimetres.
            get { return "printer"; }
        }


        /// <summary>
        /// Print the report
        /// </summary>
        private void cmdPrint_Click(object sender, EventArgs e)
        {
            // The engine is owned by this form's owner, or by this form when it has none.
            RenterelPrinting2 pr = new RenterelPrinting2(Owner ?? this);
            // Nothing is printed when InitializeEngine returns false.
            if (pr.InitializeEngine(PrinterKey, Copies, Commands, this.MdiParent, false, AutoFilePath))
            {
                // Builds one combined list; for example, 2 copies of 5 commands gives 10 entries.
                // The medium is carried over, and MakeOneRun is called before playing.
                if (Copies > 1)
                {
                    PrintCmdList pcl = new PrintCmdList();
                    for (int copycount = 1; copycount <= Copies; copycount++)
                        foreach (Command c in Commands.cmds)
                            pcl.cmds.Add(c);
                    pcl.Medium = Commands.Medium;

                    pcl.MakeOneRun();
                    pcl.Play(pr.GetEngine(AutoFilePath));
                }
                else
                    Commands.Play(pr.GetEngine(AutoFilePath));
            }
        }

        private void PrintPreview_Shown(object sender, EventArgs e)
        {
            // Only shows a warning; the preview still opens when the printer is missing.
            TestPrinter();

            // Sizes the view once the form is visible, then shows the current zoom.
            reportView1.SetDisplaySize();
            lblZoomLevel.Text = reportView1.Zoom.ToString() + "%";
        }

        protected void TestPrinter()
        {
            if (DefaultPrinter != null)
                if (DefaultPrinter.Length > 0)
                {
                    // If the key has no configured printer, the warning names the key; otherwise
                    // the printer's Windows name is checked and the warning uses its Naam.
                    RenterelPrinter p = App.Current.BusinessLayer.Master.Printers.Select(DefaultPrinter, true);
                    if (p == null)
                        App.Current.ShowMessage(
                            "Printer '" + DefaultPrinter + "' is niet geinstalleerd",
                            "Afdrukvoorbeeld", MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
                    else
                    {
                        if (App.Current.PrinterExists(p.WindowsName) == false)
                            App.Current.ShowMessage(
                                "Printer '" + p.Naam + "' is niet geinstalleerd",
                                "Afdrukvoorbeeld", MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
                    }
                }
        }

        ///redo the entire report construction again
        private void cmdReload_Click(object sender, EventArgs e)
        {
            // Reloads using the current toggle states.
            Reload(cmdGrid.Checked, cmdBlokElement.Checked);
        }

        /// <summary>
        /// Empty here. Subclasses rebuild the report with the grid and block flags; it is called
        /// from the reload button, both toggles and F5.
        /// </summary>
        public virtual void Reload(bool grid, bool block)
        {
        }


        /// <summary>
        /// start template editor for this report
        /// </summary>
        private void cmdEdit_Click(object sender, EventArgs e)
        {
            // The base OpenEdit is empty; a subclass supplies the editor.
            OpenEdit();
        }

        //open the template edit form
		public virtual void OpenEdit()
		{
		}
		/// <summary>
		/// PDF file to disk
		/// </summary>
		private void cmdPdf_Click(object sender, EventArgs e)
		{
            // Follows the same flow as printing but with the PDF engine; pr is disposed even when
            // InitializeEngine returns false.
            RenterelPdf3 pr = new RenterelPdf3(Owner ?? this);
            if (pr.InitializeEngine(PrinterKey, Copies, Commands, this.MdiParent, false, AutoFilePath))
            {
                if (Copies > 1)
                {
                    PrintCmdList pcl = new PrintCmdList();
                    for (int copycount = 1; copycount <= Copies; copycount++)
                        foreach (Command c in Commands.cmds)
                            pcl.cmds.Add(c);
                    pcl.Medium = Commands.Medium;

                    pcl.MakeOneRun();
                    pcl.Play(pr.GetEngine(AutoFilePath));
                }
                else
                    Commands.Play(pr.GetEngine(AutoFilePath));
            }
            pr.Dispose();
		}

        /// <summary>
        /// CheckOnClick makes each click flip Checked, which raises this handler and reloads with
        /// both flags.
        /// </summary>
        public virtual void cmdGrid_CheckedChanged(object sender, EventArgs e)
        {
            Reload(cmdGrid.Checked, cmdBlokElement.Checked);
        }

        /// <summary>
        /// Same as the grid toggle: any change to either flag passes both current values to Reload.
        /// </summary>
        public virtual void cmdBlokElement_CheckedChanged(object sender, EventArgs e)
        {
            Reload(cmdGrid.Checked, cmdBlokElement.Checked);
        }

        private void frmPrintPreview_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so F5 reaches the form even when a child control has focus.
            if (e.KeyCode == Keys.F5)
            {
                Reload(cmdGrid.Checked, cmdBlokElement.Checked);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer container before the base form disposes itself.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
