/*
 * Confirmation dialog for posting a document. The caller sets Doorgeboekt, Boekjaar and
 * BoekjaarWarning, then calls Init before ShowDialog. Init builds the question, shows or hides the
 * warning, and sets the check boxes. Enter maps to Ja and Escape to Nee.
 */
using System.Windows.Forms;
using MelriNor;

namespace Renterel.Forms.Factuur
{
    /// <summary>
    /// Confirms posting a document: Ja (DialogResult.Yes) posts. The check boxes start from the master
    /// settings doorboekmetdefault / -print / -mail, which the caller stores again after posting.
    /// </summary>
    public class dlgDoorboek : Form
    {
        /// <summary>
        /// Above 0 turns the question into re-posting: "Dit document is al doorgeboekt. Opnieuw
        /// doorboeken in " followed by Boekjaar.
        /// </summary>
        public int Doorgeboekt;
        /// <summary>
        /// Inserted into the question text as given, for example "Boekjaar " plus the year number,
        /// or the year's description.
        /// </summary>
        public string Boekjaar = "";
        /// <summary>True when the active year is not the latest one.</summary>
        public bool BoekjaarWarning;
        public CheckBox chkStandard = new CheckBox { Text = "Standaard printer en template gebruiken", AutoSize = true };
        public CheckBox chkPrint = new CheckBox { Text = "Afdrukken", AutoSize = true };
        public CheckBox chkEMail = new CheckBox { Text = "E-mail versturen", AutoSize = true };
        private Label lblVraag = new Label { AutoSize = true, MaximumSize = new System.Drawing.Size(360, 0) };
        private Label lblWaarschuwing = new Label { AutoSize = true, MaximumSize = new System.Drawing.Size(360, 0), ForeColor = System.Drawing.Color.Red };

        public dlgDoorboek()
        {
            Text = "Doorboeken";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // Chained assignment sets all three properties to false.
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Button cmdJa = new Button { Text = "Ja", DialogResult = DialogResult.Yes };
            Button cmdNee = new Button { Text = "Nee", DialogResult = DialogResult.No };
            FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Anchor = AnchorStyles.Right };
            // Right-to-left flow places Nee, added first, at the far right with Ja to its left.
            buttons.Controls.AddRange(new Control[] { cmdNee, cmdJa });
            FlowLayoutPanel p = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
            // Top-down order: question, warning, print, standard printer, e-mail, then the
            // buttons.
            p.Controls.AddRange(new Control[] { lblVraag, lblWaarschuwing, chkPrint, chkStandard, chkEMail, buttons });
            Controls.Add(p);
            AcceptButton = cmdJa;
            CancelButton = cmdNee;
        }

        public void Init()
        {
            // Must run after Doorgeboekt and Boekjaar are set, because they are read only here.
            lblVraag.Text = (Doorgeboekt > 0 ? "Dit document is al doorgeboekt. Opnieuw doorboeken in " : "Doorboeken in ") + Boekjaar + "?";
            lblWaarschuwing.Text = "Let op: het actieve boekjaar is niet het laatste boekjaar.";
            lblWaarschuwing.Visible = BoekjaarWarning;
            chkStandard.Checked = Conversions.StringToBool(App.Current.BusinessLayer.Master.Settings.GetSetting("doorboekmetdefault"));
            chkPrint.Checked = Conversions.StringToBool(App.Current.BusinessLayer.Master.Settings.GetSetting("doorboekmetprint"));
            // E-mail output is switched off outside the beta test.
            chkEMail.Visible = App.Current.Betatest;
            // Outside the beta the hidden box is forced unchecked, so a stored "true" setting
            // cannot send mail through a box the user cannot see.
            chkEMail.Checked = App.Current.Betatest && Conversions.StringToBool(App.Current.BusinessLayer.Master.Settings.GetSetting("doorboekmetmail"));
        }
    }
}
