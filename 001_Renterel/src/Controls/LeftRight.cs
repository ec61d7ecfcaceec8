/*
 * A two-list picker driven by the Checked flag of each item under root. Checked items appear in
 * the left grid and unchecked items in the right grid. The arrow buttons flip Checked on the items
 * selected in one grid and then rebuild both lists from root. Callers set root, and optionally
 * GridDef, before calling Init. SelectedIDs then reports the IDs of the entities in the left grid.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MelriNor.Data;
using CommonTypes.Entities;

namespace Renterel.Controls
{
    public class LeftRight : UserControl
    {
        /// <summary>
        /// The source of truth: the grids only show clones, and which side an item is on is decided
        /// by its Checked flag here.
        /// </summary>
        public VirtualListItem root = null;
        public MelriNor.Xml.Node GridDef = null;
        /// <summary>
        /// Containers of cloned items that are replaced on every rebuild and disposed with the
        /// control.
        /// </summary>
        protected VirtualListItem LeftItem;
        protected VirtualListItem RightItem;
        private IContainer components = null;
        private TableLayoutPanel tlpBuiten;
        private DataGrid dgLeft;
        private DataGrid dgRight;
        private TableLayoutPanel tlpMidden;
        private Button cmdToLeft;
        private Button cmdToRight;
        private Label lblTitle;
        public Label lblLeft;
        public Label lblRight;

        public LeftRight()
        {
            InitializeComponent();
        }

        public void Init()
        {
            // Without a GridDef the grids keep whatever column setup they already have.
            if (GridDef != null)
            {
                dgLeft.Init(GridDef);
                dgRight.Init(GridDef);
            }

            RebuildLeftRightLists();
        }

        protected void RebuildLeftRightLists()
        {
            // With no root nothing is built and the grids keep their current data.
            if (root != null)
            {
                LeftItem = new VirtualListItem();
                LeftItem.Expanded = true;
                RightItem = new VirtualListItem();
                RightItem.Expanded = true;

                for (int i = 0; i < root.Items.Count; i++)
                {
                    VirtualListItem item = root.Items[i];
                    VirtualListItem newItem = item.Clone();
                    // The clone's Type records its index in root.Items, so the button handlers can
                    // map a grid row back to the original item. For example, the third root item
                    // gets Type 2.
                    newItem.Type = i;
                    if (item.Checked)
                    {
                        LeftItem.Add(newItem);
                    }
                    else
                    {
                        RightItem.Add(newItem);
                    }
                }

                // The scroll positions are read before SetData and restored afterwards, so moving
                // items does not jump either grid back to the top.
                int topIndexLeft = dgLeft.GetTopIndex();
                int topIndexRight = dgRight.GetTopIndex();
                dgLeft.SetData(LeftItem);
                dgRight.SetData(RightItem);
                dgLeft.SetTopindex(topIndexLeft);
                dgRight.SetTopindex(topIndexRight);

                dgLeft.Invalidate(true);
                dgRight.Invalidate(true);
            }
        }

        private void cmdToLeft_Click(object sender, EventArgs e)
        {
            root.ClearHighlights();
            foreach (int i in dgRight.SelectedIndices)
            {
                VirtualListItem item = dgRight.Find(i);
                if (item != null)
                {
                    // Type is used as an index into root.Items; rows for which Find returns null
                    // are skipped.
                    root.Items[item.Type].Checked = true;
                }
            }

            // The lists are rebuilt from root rather than moving rows directly, so both grids
            // always reflect the Checked flags.
            RebuildLeftRightLists();
        }

        private void cmdToRight_Click(object sender, EventArgs e)
        {
            root.ClearHighlights();
            foreach (int i in dgLeft.SelectedIndices)
            {
                VirtualListItem item = dgLeft.Find(i);
                if (item != null)
                {
                    root.Items[item.Type].Checked = false;
                }
            }

            RebuildLeftRightLists();
        }

        public string Title
        {
            set
            {
                lblTitle.Text = value;
            }
        }

        /// <summary>
        /// The result covers every item shown in the left grid, not the grid's selection, and items
        /// whose Data is not a BaseEntity are left out.
        /// </summary>
        public IntCollection SelectedIDs
        {
            get
            {
                IntCollection idList = new IntCollection();
                foreach (VirtualListItem item in dgLeft.ListItems)
                {
                    if ((item.Data != null) && (item.Data is BaseEntity))
                    {
                        idList.Add(((BaseEntity)item.Data).ID);
                    }
                }
                return idList;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // The clone containers are disposed inside the same branch as components, when
                // disposing.
                if (LeftItem != null) LeftItem.Dispose();
                if (RightItem != null) RightItem.Dispose();
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out three columns (50%, 70 px, 50%) under a 25 px label row; the middle column
        /// stacks the title, the "&lt;--" button and the "--&gt;" button.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.tlpBuiten = new TableLayoutPanel();
            this.dgLeft = new DataGrid();
            this.dgRight = new DataGrid();
            this.tlpMidden = new TableLayoutPanel();
            this.cmdToRight = new Button();
            this.lblTitle = new Label();
            this.cmdToLeft = new Button();
            this.lblLeft = new Label();
            this.lblRight = new Label();
            this.tlpBuiten.SuspendLayout();
            this.tlpMidden.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpBuiten
            // 
            this.tlpBuiten.ColumnCount = 3;
            this.tlpBuiten.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tlpBuiten.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 70F));
            this.tlpBuiten.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tlpBuiten.Controls.Add(this.dgLeft, 0, 1);
            this.tlpBuiten.Controls.Add(this.dgRight, 2, 1);
            this.tlpBuiten.Controls.Add(this.tlpMidden, 1, 1);
            this.tlpBuiten.Controls.Add(this.lblLeft, 0, 0);
            this.tlpBuiten.Controls.Add(this.lblRight, 2, 0);
            this.tlpBuiten.Dock = DockStyle.Fill;
            this.tlpBuiten.Location = new Point(0, 0);
            this.tlpBuiten.Name = "tlpBuiten";
            this.tlpBuiten.RowCount = 2;
            this.tlpBuiten.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tlpBuiten.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tlpBuiten.Size = new Size(606, 325);
            this.tlpBuiten.TabIndex = 0;
            // 
            // dgLeft
            // 
            this.dgLeft.Cursor = Cursors.Default;
            this.dgLeft.Dock = DockStyle.Fill;
            this.dgLeft.FullRowSelect = true;
            this.dgLeft.Location = new Point(3, 28);
            this.dgLeft.Name = "dgLeft";
            this.dgLeft.OwnerDraw = true;
            this.dgLeft.Size = new Size(262, 294);
            this.dgLeft.TabIndex = 0;
            this.dgLeft.UseCompatibleStateImageBehavior = false;
            this.dgLeft.View = View.Details;
            this.dgLeft.VirtualMode = true;
            // 
            // dgRight
            // 
            this.dgRight.Cursor = Cursors.Default;
            this.dgRight.Dock = DockStyle.Fill;
            this.dgRight.FullRowSelect = true;
            this.dgRight.Location = new Point(341, 28);
            this.dgRight.Name = "dgRight";
            this.dgRight.OwnerDraw = true;
            this.dgRight.Size = new Size(262, 294);
            this.dgRight.TabIndex = 1;
            this.dgRight.UseCompatibleStateImageBehavior = false;
            this.dgRight.View = View.Details;
            this.dgRight.VirtualMode = true;
            // 
            // tlpMidden
            // 
            this.tlpMidden.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tlpMidden.ColumnCount = 1;
            this.tlpMidden.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tlpMidden.Controls.Add(this.cmdToRight, 0, 2);
            this.tlpMidden.Controls.Add(this.lblTitle, 0, 0);
            this.tlpMidden.Controls.Add(this.cmdToLeft, 0, 1);
            this.tlpMidden.Dock = DockStyle.Fill;
            this.tlpMidden.Location = new Point(271, 28);
            this.tlpMidden.Name = "tlpMidden";
            this.tlpMidden.RowCount = 4;
            this.tlpMidden.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
            this.tlpMidden.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tlpMidden.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tlpMidden.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tlpMidden.Size = new Size(64, 294);
            this.tlpMidden.TabIndex = 2;
            // 
            // cmdToRight
            // 
            this.cmdToRight.Anchor = AnchorStyles.None;
            this.cmdToRight.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.cmdToRight.Location = new Point(3, 83);
            this.cmdToRight.Name = "cmdToRight";
            this.cmdToRight.Size = new Size(58, 24);
            this.cmdToRight.TabIndex = 1;
            this.cmdToRight.Text = "-->";
            this.cmdToRight.UseVisualStyleBackColor = true;
            this.cmdToRight.Click += new EventHandler(this.cmdToRight_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Dock = DockStyle.Fill;
            this.lblTitle.Location = new Point(3, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(58, 50);
            this.lblTitle.TabIndex = 2;
            // 
            // cmdToLeft
            // 
            this.cmdToLeft.Anchor = AnchorStyles.None;
            this.cmdToLeft.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.cmdToLeft.Location = new Point(3, 53);
            this.cmdToLeft.Name = "cmdToLeft";
            this.cmdToLeft.Size = new Size(58, 24);
            this.cmdToLeft.TabIndex = 0;
            this.cmdToLeft.Text = "<--";
            this.cmdToLeft.UseVisualStyleBackColor = true;
            this.cmdToLeft.Click += new EventHandler(this.cmdToLeft_Click);
            // 
            // lblLeft
            // 
            this.lblLeft.AutoSize = true;
            this.lblLeft.Dock = DockStyle.Fill;
            this.lblLeft.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblLeft.Location = new Point(3, 0);
            this.lblLeft.Name = "lblLeft";
            this.lblLeft.Size = new Size(262, 25);
            this.lblLeft.TabIndex = 3;
            this.lblLeft.Text = "Links";
            this.lblLeft.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblRight
            // 
            this.lblRight.AutoSize = true;
            this.lblRight.Dock = DockStyle.Fill;
            this.lblRight.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblRight.Location = new Point(341, 0);
            this.lblRight.Name = "lblRight";
            this.lblRight.Size = new Size(262, 25);
            this.lblRight.TabIndex = 4;
            this.lblRight.Text = "Rechts";
            this.lblRight.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // LeftRight
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tlpBuiten);
            this.Name = "LeftRight";
            this.Size = new Size(606, 325);
            this.tlpBuiten.ResumeLayout(false);
            this.tlpBuiten.PerformLayout();
            this.tlpMidden.ResumeLayout(false);
            this.tlpMidden.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
