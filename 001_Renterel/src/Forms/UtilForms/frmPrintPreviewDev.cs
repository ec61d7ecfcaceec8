using System.Windows.Forms;
using System.Xml;

using CommonTypes.Entities;
using CommonTypes.Exceptions;
using CommonTypes.Printing;

using Renterel.BusinessLayer;
using Renterel.BusinessLayer.Report;

namespace Renterel.Forms.UtilForms {
    internal class frmPrintPreviewDev : frmPrintPreview, IReportView {
        public string DataKey;
        public BaseEntityCollection Data;
        public frmPrintPreviewDev() {
        }

        public override void Init(bool first, string title) {
            base.Init(first, title);
            // System templates keep these buttons in their base state; only other templates can be
            // reloaded, edited or shown with blocks or a grid.
            if (!App.Current.IsSystemTemplate(Template)) {
                cmdReload.Visible = true;
                cmdReload.Enabled = true;
                cmdEdit.Visible = true;
                cmdEdit.Enabled = true;
                cmdBlokElement.Visible = true;
                cmdBlokElement.Enabled = true;
                cmdGrid.Visible = true;
                cmdGrid.Enabled = true;
            }
        }

        public override void Reload(bool grid, bool block) {
            try {
                PrintCmdList printCmds = new PrintCmdList();
                ReportGenerator reportGenerator = App.Current.Administratie.CreateReportGenerator(App.Current.BusinessLayer);
                App.Current.OpenProgressFeedback("Bezig met genereren afdruk", true);
                reportGenerator.LoadTemplate(Template);
                SetPreviewMode();
                //er wordt een afdruk gestart terwijl er geen data geselecteerd is
                if (!DrawReport(DataKey, Data, reportGenerator, printCmds, grid, block)) {
                    //maar wel het form sluiten
                    App.Current.CloseProgressFeedback();
                    Close();
                } else {
                    // Merge the drawn commands into one run before they are copied or played.
                    printCmds.MakeOneRun();
                    if (Copies > 1) {
                        PrintCmdList printCmds2 = new PrintCmdList();
                        //in principe speelt een print list verschillende runs af
                        //zoiets als iteratie kan vervangen worden door het splitsen in meerdere runs
                        //in de tekstprinter gikt die altijd de complete run door, terwijl windows dat zelf doet
                        //dus zijn we gedwongen hier in de iteratie te lussen
                        for (int copy = 1; copy <= Copies; copy++) {
                            foreach (Command cmd in printCmds.cmds) {
                                printCmds2.cmds.Add(cmd);
                            }
                        }
                        // The combined list takes its medium from the original so it renders on
                        // the same output as a single copy would.
                        printCmds2.Medium = printCmds.Medium;
                        printCmds2.MakeOneRun();

                        printCmds2.Play(this);
                        //hier het moment van aanmaak printbestand, gezet.
                        Commands = printCmds2;
                    } else {
                        printCmds.Play(this);
                        Commands = printCmds;                        
                    }
                    // Read the page count after playing, since the combined list for extra copies
                    // holds more pages.
                    NumberOfPages = reportView1.PageCount;
                    reportView1.SetDisplaySize();
                    this.Invalidate(true);
                    reportGenerator.Dispose();
                }
            } catch (XmlException) {
                App.Current.ShowMessage("Fout in XML", "Afdrukvoorbeeld",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand, this);
            } finally {
                // The progress feedback is closed on every path, including after an XML error.
                App.Current.CloseProgressFeedback();
            }
        }

        public override void OpenEdit() {
            Management.Templates.frmTemplateEdit form = new Management.Templates.frmTemplateEdit();
            form.CTE = Template;
            // The editor opens in the same MDI parent when this preview has one, and stands alone
            // otherwise.
            if (MdiParent != null)
                form.MdiParent = MdiParent;
            form.Init();
            form.KeepOpen = true;
            form.Show();
        }
    }
}
