/*
 * Shows webshop synchronisation statistics and runs a synchronisation with the directions chosen
 * in four check boxes. Init fills the statistics and subscribes to the ShopDataChanged event of
 * the shop data. Closing the form unsubscribes and removes its entry from the main form's
 * FormManager, so Init and the close handler form a pair. The synchronisation is handed to the
 * progress feedback as a ThreadStart, so FillFields and the change handler may be reached from
 * another thread. Both of them marshal themselves onto the UI thread with Invoke.
 */
using System;
using System.Windows.Forms;
using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes.Data;
using CommonTypes.Entities;
using ShopDataBase = Renterel.BusinessLayer.RenterelObjects.ShopDataBase;

namespace Renterel.Forms.Webshop
{
    /// <summary>
    /// Toont het synchronisatie scherm met de webwinkel.
    /// </summary>
    public class frmWebShopSync : Form
    {
        /// <summary>
        /// Delegate used to marshal FillFields onto the UI thread.
        /// </summary>
        private delegate void FillFieldsHandler();

        private System.ComponentModel.IContainer components;

        private Button button1;
        private Label label1;
        private Label label2;
        private Label label3;
        /// <summary>
        /// These Labels, despite the txt prefix, display values rather than accept input.
        /// </summary>
        private Label txtLastSync;
        private Label txtOrders;
        private Label txtCustomers;
        private GroupBox groupBox1;
        private CheckBox chkDownloadOrders;
        private CheckBox chkUploadCustomer;
        private Label label4;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private Label label5;
        private CheckBox chkUploadOrders;
        private CheckBox chkDownloadCustomer;
        private Label txtCustBoidChange;
        private Label txtOrdBoidChange;
        private Button cmdClose;

        /// <summary>
        /// De constructor van de frmWebShopSync klasse
        /// </summary>
        public frmWebShopSync()
        {
            InitializeComponent();

            if (!this.DesignMode)
            {
                // Outside the designer the form becomes an MDI child of the application's main
                // form.
                this.MdiParent = App.Current.MainForm;
            }
        }

        /// <summary>
        /// Initialiseert het formulier nadat het geopend is.
        /// </summary>
        public void Init()
        {
            // Statistics are filled before subscribing, so the first display does not wait for a
            // change event.
            this.FillFields();
            ((ShopDataBase)App.Current.Administratie.ShopData).ShopDataChanged += new ShopDataBase.ShopDataChangedHandler(ShopData_ShopDataChanged);
        }

        /// <summary>
        /// Als we op Synchroniseren klikken, geven we een boodschap aan het Modale ProgressFeedback form.
        /// </summary>
        /// <param name="sender">Het aanroepende object.</param>
        /// <param name="e">De argumenten.</param>
        private void button1_Click(object sender, EventArgs e)
        {
            // Synchroniseer is passed as a ThreadStart, and the completion message is shown once
            // this call returns. Errors are reported inside Synchroniseer, not here.
            App.Current.OpenModalProgressFeedback("Synchroniseren", true, new System.Threading.ThreadStart(Synchroniseer));
            App.Current.ShowMessage("Synchroniseren voltooid", "Synchroniseren", this);
        }

        /// <summary>
        /// Deze methode wordt als thread gestart om de gegevens tussen de webwinkel en de administratie te synchroniseren.
        /// </summary>
        private void Synchroniseer()
        {
            try
            {
                // The check box states are passed in this order: download customers, download
                // orders, upload customers, upload orders. They are read on the thread running
                // this method.
                App.Current.Administratie.Webshop.Synchroniseer(this.chkDownloadCustomer.Checked, this.chkDownloadOrders.Checked,
                    this.chkUploadCustomer.Checked, this.chkUploadOrders.Checked);
                this.FillFields();
            }
            catch (Exception ex)
            {
                // Errors are shown and logged, not rethrown, so the statistics are not refreshed
                // after a failed run.
                App.Current.ShowErrorMessage("Fout bij synchronisatie", "Synchroniseren met webshop", ex.Message, MessageBoxIcon.Stop);
                App.Current.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Vult de velden met statistieken.
        /// </summary>
        protected void FillFields()
        {
            if (this.InvokeRequired)
            {
                // Invoke is synchronous. It runs FillFields again on the UI thread, where
                // InvokeRequired is false, and only then returns here.
                Invoke(new FillFieldsHandler(FillFields));
                return;
            }

            this.txtCustomers.Text = App.Current.Administratie.ShopData.Count("customers").ToString();
            this.txtOrders.Text = App.Current.Administratie.ShopData.Count("orders").ToString();
            string lastSync = App.Current.Administratie.Settings.GetSetting("lastsynctimedeb");
            if (lastSync.Length > 0)
            {
                // The setting holds an XML-format date, which is converted and shown in the
                // business layer's DataFormat. An empty setting means no synchronisation is
                // recorded, and "Nooit" is shown instead.
                CommonTypes.Entities.DateTime dt = new CommonTypes.Entities.DateTime(MelriNor.Conversions.FromXmlDate(lastSync));
                this.txtLastSync.Text = dt.ToString(App.Current.BusinessLayer.DataFormat);
            }
            else
            {
                this.txtLastSync.Text = "Nooit";
            }
            // CountChanges supplies the pending customer and order changes shown in the upload
            // group.
            this.txtCustBoidChange.Text = App.Current.Administratie.ShopData.CountChanges("customers").ToString();
            this.txtOrdBoidChange.Text = App.Current.Administratie.ShopData.CountChanges("orders").ToString();
        }

        /// <summary>
        /// Same signature as the ShopDataChanged handler, so the event arguments can be passed
        /// through Invoke.
        /// </summary>
        private delegate void ShopDataChangedHandler(CommonTypes.Data.Action action, ShopDataCollection items);

        /// <summary>
        /// Verwerkt de melding als de gegevens van de webwinkel zijn gewijzigd.
        /// </summary>
        /// <param name="action">De actie.</param>
        /// <param name="items">De gewijzigde items.</param>
        private void ShopData_ShopDataChanged(CommonTypes.Data.Action action, ShopDataCollection items)
        {
            if (this.InvokeRequired)
            {
                Invoke(new ShopDataChangedHandler(ShopData_ShopDataChanged), action, items);
            }
            else
            {
                FillFields();
            }
            // Invalidate runs on both paths: after the marshalled call completes, or after a
            // direct refresh.
            Invalidate();
        }

        private void frmWebShopSync_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Unsubscribing with a new delegate instance works because delegates compare equal by
            // target and method. The step is skipped when no administration is open.
            if (App.Current.Administratie != null)
            {
                ((ShopDataBase)App.Current.Administratie.ShopData).ShopDataChanged -= new ShopDataBase.ShopDataChangedHandler(ShopData_ShopDataChanged);
            }

            // The ShopSync entry is removed from the form manager whether or not an administration
            // is still open.
            FormKey key = new FormKey(FormKeys.ShopSync);
            App.Current.MainForm.FormManager.Remove(key);
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up de resources die nog in gebruik zijn.
        /// </summary>
        /// <param name="disposing">True als het managed object zelf ook afgebroken moet worden.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// All four synchronisation check boxes start checked, so an unchanged click on
        /// Synchroniseer runs every direction.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmWebShopSync));
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtLastSync = new System.Windows.Forms.Label();
            this.txtOrders = new System.Windows.Forms.Label();
            this.txtCustomers = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkUploadOrders = new System.Windows.Forms.CheckBox();
            this.chkDownloadOrders = new System.Windows.Forms.CheckBox();
            this.chkDownloadCustomer = new System.Windows.Forms.CheckBox();
            this.chkUploadCustomer = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtCustBoidChange = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtOrdBoidChange = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.cmdClose = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(238, 325);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(87, 23);
            this.button1.TabIndex = 3;
            this.button1.Text = "Synchroniseer";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 48);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(129, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Te beoordelen debiteuren";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 74);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(108, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Te beoordelen orders";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 22);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(24, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Tijd";
            // 
            // txtLastSync
            // 
            this.txtLastSync.Location = new System.Drawing.Point(142, 22);
            this.txtLastSync.Name = "txtLastSync";
            this.txtLastSync.Size = new System.Drawing.Size(147, 20);
            this.txtLastSync.TabIndex = 0;
            // 
            // txtOrders
            // 
            this.txtOrders.Location = new System.Drawing.Point(142, 74);
            this.txtOrders.Name = "txtOrders";
            this.txtOrders.Size = new System.Drawing.Size(147, 20);
            this.txtOrders.TabIndex = 2;
            // 
            // txtCustomers
            // 
            this.txtCustomers.Location = new System.Drawing.Point(142, 48);
            this.txtCustomers.Name = "txtCustomers";
            this.txtCustomers.Size = new System.Drawing.Size(147, 20);
            this.txtCustomers.TabIndex = 1;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.chkUploadOrders);
            this.groupBox1.Controls.Add(this.chkDownloadOrders);
            this.groupBox1.Controls.Add(this.chkDownloadCustomer);
            this.groupBox1.Controls.Add(this.chkUploadCustomer);
            this.groupBox1.Location = new System.Drawing.Point(15, 207);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(310, 112);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Synchronisatie instellingen";
            // 
            // chkUploadOrders
            // 
            this.chkUploadOrders.AutoSize = true;
            this.chkUploadOrders.Checked = true;
            this.chkUploadOrders.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkUploadOrders.Location = new System.Drawing.Point(6, 65);
            this.chkUploadOrders.Name = "chkUploadOrders";
            this.chkUploadOrders.Size = new System.Drawing.Size(173, 17);
            this.chkUploadOrders.TabIndex = 2;
            this.chkUploadOrders.Text = "Order goedkeuringen uploaden";
            this.chkUploadOrders.UseVisualStyleBackColor = true;
            // 
            // chkDownloadOrders
            // 
            this.chkDownloadOrders.AutoSize = true;
            this.chkDownloadOrders.Checked = true;
            this.chkDownloadOrders.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkDownloadOrders.Location = new System.Drawing.Point(6, 88);
            this.chkDownloadOrders.Name = "chkDownloadOrders";
            this.chkDownloadOrders.Size = new System.Drawing.Size(118, 17);
            this.chkDownloadOrders.TabIndex = 3;
            this.chkDownloadOrders.Text = "Orders downloaden";
            this.chkDownloadOrders.UseVisualStyleBackColor = true;
            // 
            // chkDownloadCustomer
            // 
            this.chkDownloadCustomer.AutoSize = true;
            this.chkDownloadCustomer.Checked = true;
            this.chkDownloadCustomer.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkDownloadCustomer.Location = new System.Drawing.Point(6, 42);
            this.chkDownloadCustomer.Name = "chkDownloadCustomer";
            this.chkDownloadCustomer.Size = new System.Drawing.Size(139, 17);
            this.chkDownloadCustomer.TabIndex = 1;
            this.chkDownloadCustomer.Text = "Debiteuren downloaden";
            this.chkDownloadCustomer.UseVisualStyleBackColor = true;
            // 
            // chkUploadCustomer
            // 
            this.chkUploadCustomer.AutoSize = true;
            this.chkUploadCustomer.Checked = true;
            this.chkUploadCustomer.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkUploadCustomer.Location = new System.Drawing.Point(6, 19);
            this.chkUploadCustomer.Name = "chkUploadCustomer";
            this.chkUploadCustomer.Size = new System.Drawing.Size(187, 17);
            this.chkUploadCustomer.TabIndex = 0;
            this.chkUploadCustomer.Text = "Debiteur goedkeuringen uploaden";
            this.chkUploadCustomer.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 22);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(59, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Debiteuren";
            // 
            // txtCustBoidChange
            // 
            this.txtCustBoidChange.Location = new System.Drawing.Point(142, 16);
            this.txtCustBoidChange.Name = "txtCustBoidChange";
            this.txtCustBoidChange.Size = new System.Drawing.Size(147, 20);
            this.txtCustBoidChange.TabIndex = 0;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.txtOrdBoidChange);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.txtCustBoidChange);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Location = new System.Drawing.Point(12, 124);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(313, 77);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Te uploaden wijzigingen";
            // 
            // txtOrdBoidChange
            // 
            this.txtOrdBoidChange.Location = new System.Drawing.Point(142, 48);
            this.txtOrdBoidChange.Name = "txtOrdBoidChange";
            this.txtOrdBoidChange.Size = new System.Drawing.Size(147, 20);
            this.txtOrdBoidChange.TabIndex = 1;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 48);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(38, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "Orders";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.txtOrders);
            this.groupBox3.Controls.Add(this.txtCustomers);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.txtLastSync);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Location = new System.Drawing.Point(12, 12);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(313, 106);
            this.groupBox3.TabIndex = 0;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Laatste synchronisatie";
            // 
            // cmdClose
            // 
            this.cmdClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdClose.Location = new System.Drawing.Point(157, 325);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 4;
            this.cmdClose.Text = "Sluiten";
            this.cmdClose.UseVisualStyleBackColor = true;
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // frmWebShopSync
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(337, 358);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmWebShopSync";
            this.Text = "Webwinkel synchroniseren";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmWebShopSync_FormClosed);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
