using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CommonTypes.Entities;

namespace Renterel.Forms.Saldilijst
{
    /// <summary>
    /// Balance check of the active boekjaar: the saldilijst kept in memory is put beside one
    /// loaded again from the mutaties, and every account whose saldo differs is listed. A
    /// saldilijst whose saldi do not add up to zero (the balance does not close) gets a total row.
    /// With AutoClose the window closes itself when nothing is wrong.
    /// </summary>
    public class frmSaldoControle : RenterelForm
    {
        /// <summary>Set by FormManager for FormKeys.SaldoControleAuto.</summary>
        public bool AutoClose;

        private Renterel.Controls.DataGrid dataGrid1 = new Renterel.Controls.DataGrid();
        private Label lblInfo = new Label { Dock = DockStyle.Top, Height = 28, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };

        /// <summary>A saldo beside the one the saldilijst held.</summary>
        private class Verschil : Saldo
        {
            public Money Opgeslagen;

            public override object this[string entityName]
            {
                get
                {
                    switch (entityName)
                    {
                        case "opgeslagen": return Opgeslagen;
                        case "verschil": return Saldo - Opgeslagen;
                        default: return base[entityName];
                    }
                }
            }
        }

        public frmSaldoControle()
        {
            Name = "frmSaldoControle";
            Text = "Saldocontrole";
            ClientSize = new System.Drawing.Size(600, 400);
            dataGrid1.Dock = DockStyle.Fill;
            dataGrid1.FullRowSelect = true;
            dataGrid1.MultiSelect = false;
            Button cmdCheck = new Button { Text = "Controleren", Width = 90 };
            cmdCheck.Click += (s, e) => Controleer();
            Button cmdClose = new Button { Text = "Sluiten", DialogResult = DialogResult.Cancel };
            cmdClose.Click += (s, e) => Close();
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { cmdClose, cmdCheck });
            Controls.Add(dataGrid1);
            Controls.Add(lblInfo);
            Controls.Add(buttons);
            CancelButton = cmdClose;
            FormClosed += (s, e) => App.Current.MainForm.FormManager.Remove(new FormKey(AutoClose ? FormKeys.SaldoControleAuto : FormKeys.SaldoControle));
            if (!DesignMode)
            {
                LoadState(Name);
                ApplyFormState();
            }
        }

        public override void Init()
        {
            dataGrid1.Init(GetGridDef("saldocontrole", "default"));
            dataGrid1.ColumnWidthChanged += new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);
            dataGrid1.SetColumnWidths(ColumnWidths);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // FormManager sets AutoClose after Init, so the check runs once the window is shown.
            if (Controleer() && AutoClose)
                BeginInvoke(new MethodInvoker(Close));
        }

        /// <summary>Returns true when the saldilijst matches the mutaties and closes.</summary>
        private bool Controleer()
        {
            var bj = App.Current.Administratie.Boekjaar.ActiefBoekjaar;
            if (bj == null)
            {
                lblInfo.Text = "Er is geen boekjaar actief.";
                return false;
            }
            Cursor cursor = App.Current.SetCursor(Cursors.WaitCursor);
            var lijst = App.Current.Administratie.Saldilijst;

            Dictionary<string, Saldo> bewaard = new Dictionary<string, Saldo>();
            foreach (Saldo s in lijst.GetSaldilijst(bj.Jaar))
                bewaard[s.Rekeningkaart.Code.ToString()] = s;
            lijst.ClearSaldilijst(bj.Jaar);

            SaldoCollection verschillen = new SaldoCollection();
            decimal totaal = 0;
            foreach (Saldo s in lijst.GetSaldilijst(bj.Jaar))
            {
                Saldo oud;
                string code = s.Rekeningkaart.Code.ToString();
                decimal waarde = bewaard.TryGetValue(code, out oud) ? oud.Saldo.Value : 0;
                bewaard.Remove(code);
                totaal += s.Saldo.Value;
                if (oud == null || Math.Round(waarde, 2) != Math.Round(s.Saldo.Value, 2))
                    verschillen.Add(new Verschil { Rekeningkaart = s.Rekeningkaart, Saldo = s.Saldo, Opgeslagen = new Money(waarde) });
            }
            // Accounts that are gone from the schema while the saldilijst still held a saldo.
            foreach (Saldo oud in bewaard.Values)
            {
                if (oud.Saldo.Value != 0)
                    verschillen.Add(new Verschil { Rekeningkaart = oud.Rekeningkaart, Saldo = new Money(0), Opgeslagen = oud.Saldo });
            }
            if (Math.Round(totaal, 2) != 0)
                verschillen.Add(new Verschil { Rekeningkaart = new Rekeningkaart { Description = "Totaal van alle saldi" }, Saldo = new Money(totaal), Opgeslagen = new Money(0) });

            dataGrid1.ClearCache();
            dataGrid1.SetData(verschillen);
            dataGrid1.Invalidate(true);
            lblInfo.Text = verschillen.Count == 0
                ? string.Format("Boekjaar {0}: de saldi komen overeen met de mutaties, de balans sluit.", bj.Jaar)
                : string.Format("Boekjaar {0}: {1} verschil(len) gevonden; de saldilijst is opnieuw opgebouwd.", bj.Jaar, verschillen.Count);
            App.Current.SetCursor(cursor);
            return verschillen.Count == 0;
        }
    }
}
