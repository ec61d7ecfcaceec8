/*
 * Confirmation dialog for saving an order, with the same layout as dlgDoorboek but without the
 * question text or e-mail option. Init must be called before it is shown.
 */
using System.Windows.Forms;

namespace Renterel.Forms.Factuur
{
    /// <summary>
    /// Confirms saving an order: Ja (DialogResult.Yes) saves, chkPrint prints it afterwards.
    /// </summary>
    public class dlgOrder : Form
    {
        public CheckBox chkPrint = new CheckBox { Text = "Afdrukken", AutoSize = true };
        public CheckBox chkStandard = new CheckBox { Text = "Standaard printer en template gebruiken", AutoSize = true };

        public dlgOrder()
        {
            Text = "Order opslaan";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Button cmdJa = new Button { Text = "Ja", DialogResult = DialogResult.Yes };
            Button cmdNee = new Button { Text = "Nee", DialogResult = DialogResult.No };
            // Right-to-left flow places Nee at the far right with Ja to its left.
            FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Anchor = AnchorStyles.Right };
            buttons.Controls.AddRange(new Control[] { cmdNee, cmdJa });
            FlowLayoutPanel p = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
            p.Controls.AddRange(new Control[] { new Label { Text = "Order opslaan?", AutoSize = true }, chkPrint, chkStandard, buttons });
            Controls.Add(p);
            AcceptButton = cmdJa;
            CancelButton = cmdNee;
        }

        /// <summary>
        /// Print always starts unchecked, while the standard-printer choice comes from the same
        /// doorboekmetdefault setting dlgDoorboek uses.
        /// </summary>
        public void Init()
        {
            chkPrint.Checked = false;
            chkStandard.Checked = MelriNor.Conversions.StringToBool(App.Current.BusinessLayer.Master.Settings.GetSetting("doorboekmetdefault"));
        }
    }
}
