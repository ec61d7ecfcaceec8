namespace Renterel.Forms.Management
{
	partial class frmCheckUpdate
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCheckUpdate));
			this.cmdStartUpdate = new System.Windows.Forms.Button();
			this.cmdStart = new System.Windows.Forms.Button();
			this.pbDownloadProgress = new System.Windows.Forms.ProgressBar();
			this.txtChanges = new System.Windows.Forms.TextBox();
			this.lblDLDone = new System.Windows.Forms.Label();
			this.pnlStep1 = new System.Windows.Forms.Panel();
			this.cmdCancel1 = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.pnlStep2 = new System.Windows.Forms.Panel();
			this.cmdCancel3 = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.lblCurrent = new System.Windows.Forms.Label();
			this.lblUpdateFound = new System.Windows.Forms.Label();
			this.pnlStep3 = new System.Windows.Forms.Panel();
			this.cmdCancelDL = new System.Windows.Forms.Button();
			this.label6 = new System.Windows.Forms.Label();
			this.pnlStep4 = new System.Windows.Forms.Panel();
			this.cmdCancel2 = new System.Windows.Forms.Button();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.optiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.handmatigDownloadenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gaNaarWebsiteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pnlStep1.SuspendLayout();
			this.pnlStep2.SuspendLayout();
			this.pnlStep3.SuspendLayout();
			this.pnlStep4.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmdStartUpdate
			// 
			this.cmdStartUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdStartUpdate.Location = new System.Drawing.Point(424, 221);
			this.cmdStartUpdate.Name = "cmdStartUpdate";
			this.cmdStartUpdate.Size = new System.Drawing.Size(127, 23);
			this.cmdStartUpdate.TabIndex = 3;
			this.cmdStartUpdate.Text = "Update installeren";
			this.cmdStartUpdate.UseVisualStyleBackColor = true;
			this.cmdStartUpdate.Click += new System.EventHandler(this.cmdStartUpdate_Click);
			// 
			// cmdStart
			// 
			this.cmdStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdStart.Location = new System.Drawing.Point(424, 224);
			this.cmdStart.Name = "cmdStart";
			this.cmdStart.Size = new System.Drawing.Size(127, 23);
			this.cmdStart.TabIndex = 2;
			this.cmdStart.Text = "Update downloaden";
			this.cmdStart.UseVisualStyleBackColor = true;
			this.cmdStart.Click += new System.EventHandler(this.cmdStart_Click);
			// 
			// pbDownloadProgress
			// 
			this.pbDownloadProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.pbDownloadProgress.Location = new System.Drawing.Point(3, 25);
			this.pbDownloadProgress.Maximum = 101;
			this.pbDownloadProgress.Name = "pbDownloadProgress";
			this.pbDownloadProgress.Size = new System.Drawing.Size(548, 23);
			this.pbDownloadProgress.TabIndex = 0;
			// 
			// txtChanges
			// 
			this.txtChanges.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.txtChanges.BackColor = System.Drawing.Color.White;
			this.txtChanges.Location = new System.Drawing.Point(6, 71);
			this.txtChanges.Multiline = true;
			this.txtChanges.Name = "txtChanges";
			this.txtChanges.ReadOnly = true;
			this.txtChanges.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtChanges.Size = new System.Drawing.Size(539, 147);
			this.txtChanges.TabIndex = 0;
			// 
			// lblDLDone
			// 
			this.lblDLDone.AutoSize = true;
			this.lblDLDone.Location = new System.Drawing.Point(3, 6);
			this.lblDLDone.Name = "lblDLDone";
			this.lblDLDone.Size = new System.Drawing.Size(107, 13);
			this.lblDLDone.TabIndex = 5;
			this.lblDLDone.Text = "Downloaden voltooid";
			// 
			// pnlStep1
			// 
			this.pnlStep1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlStep1.Controls.Add(this.cmdCancel1);
			this.pnlStep1.Controls.Add(this.label3);
			this.pnlStep1.Location = new System.Drawing.Point(12, 28);
			this.pnlStep1.Name = "pnlStep1";
			this.pnlStep1.Size = new System.Drawing.Size(554, 250);
			this.pnlStep1.TabIndex = 6;
			// 
			// cmdCancel1
			// 
			this.cmdCancel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdCancel1.Location = new System.Drawing.Point(476, 224);
			this.cmdCancel1.Name = "cmdCancel1";
			this.cmdCancel1.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel1.TabIndex = 1;
			this.cmdCancel1.Text = "Annuleren";
			this.cmdCancel1.UseVisualStyleBackColor = true;
			this.cmdCancel1.Click += new System.EventHandler(this.cmdCancel1_Click);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(3, 6);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(126, 13);
			this.label3.TabIndex = 0;
			this.label3.Text = "Controleren op updates...";
			// 
			// pnlStep2
			// 
			this.pnlStep2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlStep2.Controls.Add(this.cmdCancel3);
			this.pnlStep2.Controls.Add(this.label5);
			this.pnlStep2.Controls.Add(this.txtChanges);
			this.pnlStep2.Controls.Add(this.lblCurrent);
			this.pnlStep2.Controls.Add(this.lblUpdateFound);
			this.pnlStep2.Controls.Add(this.cmdStart);
			this.pnlStep2.Location = new System.Drawing.Point(12, 28);
			this.pnlStep2.Name = "pnlStep2";
			this.pnlStep2.Size = new System.Drawing.Size(554, 250);
			this.pnlStep2.TabIndex = 7;
			// 
			// cmdCancel3
			// 
			this.cmdCancel3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdCancel3.Location = new System.Drawing.Point(343, 224);
			this.cmdCancel3.Name = "cmdCancel3";
			this.cmdCancel3.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel3.TabIndex = 1;
			this.cmdCancel3.Text = "Annuleren";
			this.cmdCancel3.UseVisualStyleBackColor = true;
			this.cmdCancel3.Click += new System.EventHandler(this.cmdCancel3_Click);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(3, 55);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(61, 13);
			this.label5.TabIndex = 12;
			this.label5.Text = "Wijzigingen";
			// 
			// lblCurrent
			// 
			this.lblCurrent.Location = new System.Drawing.Point(3, 32);
			this.lblCurrent.Name = "lblCurrent";
			this.lblCurrent.Size = new System.Drawing.Size(434, 23);
			this.lblCurrent.TabIndex = 9;
			this.lblCurrent.Text = "lblCurrent";
			// 
			// lblUpdateFound
			// 
			this.lblUpdateFound.AutoSize = true;
			this.lblUpdateFound.Location = new System.Drawing.Point(3, 6);
			this.lblUpdateFound.Name = "lblUpdateFound";
			this.lblUpdateFound.Size = new System.Drawing.Size(135, 13);
			this.lblUpdateFound.TabIndex = 0;
			this.lblUpdateFound.Text = "Er is een update gevonden";
			// 
			// pnlStep3
			// 
			this.pnlStep3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlStep3.Controls.Add(this.cmdCancelDL);
			this.pnlStep3.Controls.Add(this.label6);
			this.pnlStep3.Controls.Add(this.pbDownloadProgress);
			this.pnlStep3.Location = new System.Drawing.Point(12, 28);
			this.pnlStep3.Name = "pnlStep3";
			this.pnlStep3.Size = new System.Drawing.Size(554, 250);
			this.pnlStep3.TabIndex = 8;
			// 
			// cmdCancelDL
			// 
			this.cmdCancelDL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdCancelDL.Location = new System.Drawing.Point(476, 224);
			this.cmdCancelDL.Name = "cmdCancelDL";
			this.cmdCancelDL.Size = new System.Drawing.Size(75, 23);
			this.cmdCancelDL.TabIndex = 3;
			this.cmdCancelDL.Text = "Annuleren";
			this.cmdCancelDL.UseVisualStyleBackColor = true;
			this.cmdCancelDL.Click += new System.EventHandler(this.cmdCancelDL_Click);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(4, 9);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(123, 13);
			this.label6.TabIndex = 2;
			this.label6.Text = "Bezig met downloaden...";
			// 
			// pnlStep4
			// 
			this.pnlStep4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlStep4.Controls.Add(this.cmdCancel2);
			this.pnlStep4.Controls.Add(this.lblDLDone);
			this.pnlStep4.Controls.Add(this.cmdStartUpdate);
			this.pnlStep4.Location = new System.Drawing.Point(12, 28);
			this.pnlStep4.Name = "pnlStep4";
			this.pnlStep4.Size = new System.Drawing.Size(554, 250);
			this.pnlStep4.TabIndex = 9;
			// 
			// cmdCancel2
			// 
			this.cmdCancel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdCancel2.Location = new System.Drawing.Point(343, 221);
			this.cmdCancel2.Name = "cmdCancel2";
			this.cmdCancel2.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel2.TabIndex = 1;
			this.cmdCancel2.Text = "Annuleren";
			this.cmdCancel2.UseVisualStyleBackColor = true;
			this.cmdCancel2.Click += new System.EventHandler(this.cmdCancel2_Click);
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.optiesToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(578, 24);
			this.menuStrip1.TabIndex = 10;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// optiesToolStripMenuItem
			// 
			this.optiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.handmatigDownloadenToolStripMenuItem,
			this.gaNaarWebsiteToolStripMenuItem});
			this.optiesToolStripMenuItem.Name = "optiesToolStripMenuItem";
			this.optiesToolStripMenuItem.Size = new System.Drawing.Size(53, 20);
			this.optiesToolStripMenuItem.Text = "Opties";
			// 
			// handmatigDownloadenToolStripMenuItem
			// 
			this.handmatigDownloadenToolStripMenuItem.Name = "handmatigDownloadenToolStripMenuItem";
			this.handmatigDownloadenToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
			this.handmatigDownloadenToolStripMenuItem.Text = "Handmatig downloaden";
			this.handmatigDownloadenToolStripMenuItem.Click += new System.EventHandler(this.handmatigDownloadenToolStripMenuItem_Click);
			// 
			// gaNaarWebsiteToolStripMenuItem
			// 
			this.gaNaarWebsiteToolStripMenuItem.Name = "gaNaarWebsiteToolStripMenuItem";
			this.gaNaarWebsiteToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
			this.gaNaarWebsiteToolStripMenuItem.Text = "Ga naar website";
			this.gaNaarWebsiteToolStripMenuItem.Click += new System.EventHandler(this.gaNaarWebsiteToolStripMenuItem_Click);
			// 
			// frmCheckUpdate
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(578, 294);
			this.Controls.Add(this.pnlStep2);
			this.Controls.Add(this.menuStrip1);
			this.Controls.Add(this.pnlStep4);
			this.Controls.Add(this.pnlStep3);
			this.Controls.Add(this.pnlStep1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmCheckUpdate";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Controleer op updates";
			this.Shown += new System.EventHandler(this.frmCheckUpdate_Shown);
			this.pnlStep1.ResumeLayout(false);
			this.pnlStep1.PerformLayout();
			this.pnlStep2.ResumeLayout(false);
			this.pnlStep2.PerformLayout();
			this.pnlStep3.ResumeLayout(false);
			this.pnlStep3.PerformLayout();
			this.pnlStep4.ResumeLayout(false);
			this.pnlStep4.PerformLayout();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.ProgressBar pbDownloadProgress;
		private System.Windows.Forms.Button cmdStart;
		private System.Windows.Forms.Button cmdStartUpdate;
		private System.Windows.Forms.Label lblDLDone;
		private System.Windows.Forms.TextBox txtChanges;
		private System.Windows.Forms.Panel pnlStep1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel pnlStep2;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label lblCurrent;
		private System.Windows.Forms.Label lblUpdateFound;
		private System.Windows.Forms.Panel pnlStep3;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button cmdCancelDL;
		private System.Windows.Forms.Panel pnlStep4;
		private System.Windows.Forms.Button cmdCancel1;
		private System.Windows.Forms.Button cmdCancel3;
		private System.Windows.Forms.Button cmdCancel2;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem optiesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem handmatigDownloadenToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem gaNaarWebsiteToolStripMenuItem;
	}
}
