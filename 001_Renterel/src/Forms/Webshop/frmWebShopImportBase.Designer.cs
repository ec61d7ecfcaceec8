using System.Drawing;
using Renterel.Controls;
using CommonTypes.Entities;

namespace Renterel.Forms.Webshop
{
    partial class frmWebShopImportBase
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmWebShopImportBase));
            this.dgCustomers = new Renterel.Controls.DataGrid();
            this.cmdAcceptCustomer = new System.Windows.Forms.Button();
            this.cmdRejectCustomer = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.gbDeb = new System.Windows.Forms.GroupBox();
            this.cmdResetCustomer = new System.Windows.Forms.Button();
            this.cmdSelExistingCustomer = new System.Windows.Forms.Button();
            this.gbOrder = new System.Windows.Forms.GroupBox();
            this.cmdResetOrder = new System.Windows.Forms.Button();
            this.dgOrders = new Renterel.Controls.DataGrid();
            this.cmdAcceptOrder = new System.Windows.Forms.Button();
            this.cmdRejectOrder = new System.Windows.Forms.Button();
            this.cmdProcess = new System.Windows.Forms.Button();
            this.cmdClose = new System.Windows.Forms.Button();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.gbDeb.SuspendLayout();
            this.gbOrder.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgCustomers
            // 
            this.dgCustomers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgCustomers.FullRowSelect = true;
            this.dgCustomers.ListMode = HierarchicalGridMode.Auto;
            this.dgCustomers.Location = new System.Drawing.Point(6, 19);
            this.dgCustomers.MultiSelect = false;
            this.dgCustomers.Name = "dgCustomers";
            this.dgCustomers.OwnerDraw = true;
            this.dgCustomers.Size = new System.Drawing.Size(670, 176);
            this.dgCustomers.TabIndex = 0;
            this.dgCustomers.UseCompatibleStateImageBehavior = false;
            this.dgCustomers.View = System.Windows.Forms.View.Details;
            this.dgCustomers.VirtualMode = true;
            // 
            // cmdAcceptCustomer
            // 
            this.cmdAcceptCustomer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdAcceptCustomer.Location = new System.Drawing.Point(682, 19);
            this.cmdAcceptCustomer.Name = "cmdAcceptCustomer";
            this.cmdAcceptCustomer.Size = new System.Drawing.Size(75, 23);
            this.cmdAcceptCustomer.TabIndex = 0;
            this.cmdAcceptCustomer.Text = "Goedkeuren";
            this.cmdAcceptCustomer.UseVisualStyleBackColor = true;
            this.cmdAcceptCustomer.Click += new System.EventHandler(this.cmdCustomerGoedkeuren_Click);
            // 
            // cmdRejectCustomer
            // 
            this.cmdRejectCustomer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdRejectCustomer.Location = new System.Drawing.Point(682, 48);
            this.cmdRejectCustomer.Name = "cmdRejectCustomer";
            this.cmdRejectCustomer.Size = new System.Drawing.Size(75, 23);
            this.cmdRejectCustomer.TabIndex = 1;
            this.cmdRejectCustomer.Text = "Afkeuren";
            this.cmdRejectCustomer.UseVisualStyleBackColor = true;
            this.cmdRejectCustomer.Click += new System.EventHandler(this.cmdCustomerAfkeuren_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(12, 12);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.gbDeb);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.gbOrder);
            this.splitContainer1.Size = new System.Drawing.Size(763, 403);
            this.splitContainer1.SplitterDistance = 201;
            this.splitContainer1.TabIndex = 4;
            // 
            // gbDeb
            // 
            this.gbDeb.Controls.Add(this.cmdResetCustomer);
            this.gbDeb.Controls.Add(this.dgCustomers);
            this.gbDeb.Controls.Add(this.cmdAcceptCustomer);
            this.gbDeb.Controls.Add(this.cmdSelExistingCustomer);
            this.gbDeb.Controls.Add(this.cmdRejectCustomer);
            this.gbDeb.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbDeb.Location = new System.Drawing.Point(0, 0);
            this.gbDeb.Name = "gbDeb";
            this.gbDeb.Size = new System.Drawing.Size(763, 201);
            this.gbDeb.TabIndex = 0;
            this.gbDeb.TabStop = false;
            this.gbDeb.Text = "Prospects";
            // 
            // cmdResetCustomer
            // 
            this.cmdResetCustomer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdResetCustomer.Location = new System.Drawing.Point(682, 77);
            this.cmdResetCustomer.Name = "cmdResetCustomer";
            this.cmdResetCustomer.Size = new System.Drawing.Size(75, 23);
            this.cmdResetCustomer.TabIndex = 3;
            this.cmdResetCustomer.Text = "Geen actie";
            this.cmdResetCustomer.UseVisualStyleBackColor = true;
            this.cmdResetCustomer.Click += new System.EventHandler(this.cmdCustomerReset_Click);
            // 
            // cmdSelExistingCustomer
            // 
            this.cmdSelExistingCustomer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdSelExistingCustomer.Location = new System.Drawing.Point(682, 106);
            this.cmdSelExistingCustomer.Name = "cmdSelExistingCustomer";
            this.cmdSelExistingCustomer.Size = new System.Drawing.Size(75, 23);
            this.cmdSelExistingCustomer.TabIndex = 2;
            this.cmdSelExistingCustomer.Text = "Bestaand...";
            this.cmdSelExistingCustomer.UseVisualStyleBackColor = true;
            this.cmdSelExistingCustomer.Click += new System.EventHandler(this.cmdCustomerChooseExisting_Click);
            // 
            // gbOrder
            // 
            this.gbOrder.Controls.Add(this.cmdResetOrder);
            this.gbOrder.Controls.Add(this.dgOrders);
            this.gbOrder.Controls.Add(this.cmdAcceptOrder);
            this.gbOrder.Controls.Add(this.cmdRejectOrder);
            this.gbOrder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbOrder.Location = new System.Drawing.Point(0, 0);
            this.gbOrder.Name = "gbOrder";
            this.gbOrder.Size = new System.Drawing.Size(763, 198);
            this.gbOrder.TabIndex = 0;
            this.gbOrder.TabStop = false;
            this.gbOrder.Text = "Orders";
            // 
            // cmdResetOrder
            // 
            this.cmdResetOrder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdResetOrder.Location = new System.Drawing.Point(682, 77);
            this.cmdResetOrder.Name = "cmdResetOrder";
            this.cmdResetOrder.Size = new System.Drawing.Size(75, 23);
            this.cmdResetOrder.TabIndex = 6;
            this.cmdResetOrder.Text = "Geen actie";
            this.cmdResetOrder.UseVisualStyleBackColor = true;
            this.cmdResetOrder.Click += new System.EventHandler(this.cmdOrderReset_Click);
            // 
            // dgOrders
            // 
            this.dgOrders.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgOrders.FullRowSelect = true;
            this.dgOrders.ListMode = HierarchicalGridMode.Auto;
            this.dgOrders.Location = new System.Drawing.Point(6, 19);
            this.dgOrders.MultiSelect = false;
            this.dgOrders.Name = "dgOrders";
            this.dgOrders.OwnerDraw = true;
            this.dgOrders.Size = new System.Drawing.Size(670, 173);
            this.dgOrders.TabIndex = 5;
            this.dgOrders.UseCompatibleStateImageBehavior = false;
            this.dgOrders.View = System.Windows.Forms.View.Details;
            this.dgOrders.VirtualMode = true;
            // 
            // cmdAcceptOrder
            // 
            this.cmdAcceptOrder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdAcceptOrder.Location = new System.Drawing.Point(682, 19);
            this.cmdAcceptOrder.Name = "cmdAcceptOrder";
            this.cmdAcceptOrder.Size = new System.Drawing.Size(75, 23);
            this.cmdAcceptOrder.TabIndex = 0;
            this.cmdAcceptOrder.Text = "Goedkeuren";
            this.cmdAcceptOrder.UseVisualStyleBackColor = true;
            this.cmdAcceptOrder.Click += new System.EventHandler(this.cmdOrderGoedkeuren_Click);
            // 
            // cmdRejectOrder
            // 
            this.cmdRejectOrder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdRejectOrder.Location = new System.Drawing.Point(682, 48);
            this.cmdRejectOrder.Name = "cmdRejectOrder";
            this.cmdRejectOrder.Size = new System.Drawing.Size(75, 23);
            this.cmdRejectOrder.TabIndex = 1;
            this.cmdRejectOrder.Text = "Afkeuren";
            this.cmdRejectOrder.UseVisualStyleBackColor = true;
            this.cmdRejectOrder.Click += new System.EventHandler(this.cmdOrderAfkeuren_Click);
            // 
            // cmdProcess
            // 
            this.cmdProcess.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdProcess.Location = new System.Drawing.Point(700, 421);
            this.cmdProcess.Name = "cmdProcess";
            this.cmdProcess.Size = new System.Drawing.Size(75, 23);
            this.cmdProcess.TabIndex = 0;
            this.cmdProcess.Text = "Verwerken";
            this.cmdProcess.UseVisualStyleBackColor = true;
            this.cmdProcess.Click += new System.EventHandler(this.cmdProcess_Click);
            // 
            // cmdClose
            // 
            this.cmdClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdClose.Location = new System.Drawing.Point(619, 421);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 1;
            this.cmdClose.Text = "Sluiten";
            this.cmdClose.UseVisualStyleBackColor = true;
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // frmWebShopImportBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(787, 456);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.cmdProcess);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmWebShopImportBase";
            this.Text = "Gegevens importeren";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmWebShopImportBase_FormClosed);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.gbDeb.ResumeLayout(false);
            this.gbOrder.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        protected DataGrid dgCustomers;
        private System.Windows.Forms.Button cmdAcceptCustomer;
        private System.Windows.Forms.Button cmdRejectCustomer;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private DataGrid dgOrders;
        private System.Windows.Forms.Button cmdSelExistingCustomer;
        private System.Windows.Forms.GroupBox gbDeb;
        private System.Windows.Forms.GroupBox gbOrder;
        private System.Windows.Forms.Button cmdRejectOrder;
        private System.Windows.Forms.Button cmdAcceptOrder;
        private System.Windows.Forms.Button cmdProcess;
        private System.Windows.Forms.Button cmdClose;
        private System.Windows.Forms.Button cmdResetCustomer;
        private System.Windows.Forms.Button cmdResetOrder;

    }
}
