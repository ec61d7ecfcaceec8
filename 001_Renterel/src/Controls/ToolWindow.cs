/*
 * A small owned tool window that opens without taking focus and can be resized by dragging its
 * bottom-right 10-pixel corner. A left press in that corner, or activation while the cursor is
 * there, calls StartResizing. StartResizing records the screen cursor position and the current
 * size, then captures the mouse. While resizing, mouse moves and the final release set the size to
 * the recorded size plus the cursor's travel. The three cap fields hold this drag state, so they
 * are only meaningful after StartResizing has returned true.
 */
namespace Renterel.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class ToolWindow : Form
    {
        protected Point capMouseStart;
        protected Size capOrgSize;
        protected bool capResizing;
        private IContainer components;
        protected bool sizeable = true;

        public ToolWindow()
        {
            this.InitializeComponent();
            base.TopLevel = true;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                createParams.Style = createParams.Style & -1;
                // Adds one extended style bit on top of the base form's window parameters.
                createParams.ExStyle |= 0x8000000;
                return createParams;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            base.SuspendLayout();
            base.AutoScaleDimensions = new SizeF(6F, 13F);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(0x10c, 0xf3);
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ToolWindow";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "ToolWindow";
            base.ResumeLayout(false);
        }

        protected bool MouseInResizeArea()
        {
            // The cursor is in client coordinates but is compared against the outer Size. For a
            // Size of 300x250, the point (295, 245) counts as inside the resize area, since 295 >
            // 290 and 245 > 240.
            Point point = base.PointToClient(Cursor.Position);
            return ((point.X > (this.Size.Width - 10)) && (point.Y > (this.Size.Height - 10)));
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (this.Owner != null)
            {
                // An owned window hands focus straight back to its owner, but it still first gets
                // the chance to start a corner drag.
                this.StartResizing();
                this.Owner.Activate();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.StartResizing();
            }
            else
            {
                base.OnMouseDown(e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.capResizing)
            {
                // If the left button is no longer down, capture is released here, but this last
                // move still applies the size.
                if (e.Button != MouseButtons.Left)
                {
                    base.Capture = false;
                    this.capResizing = false;
                }
                // Size is the original size plus the screen cursor's travel. Starting at (500,
                // 400) with 300x250 and moving to (520, 390) gives 320x240.
                this.Size = new Size(this.capOrgSize.Width + (Cursor.Position.X - this.capMouseStart.X), this.capOrgSize.Height + (Cursor.Position.Y - this.capMouseStart.Y));
            }
            else
            {
                this.Cursor = this.MouseInResizeArea() ? Cursors.SizeNWSE : Cursors.Default;
                base.OnMouseMove(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (this.capResizing)
            {
                base.Capture = false;
                this.capResizing = false;
                this.Size = new Size(this.capOrgSize.Width + (Cursor.Position.X - this.capMouseStart.X), this.capOrgSize.Height + (Cursor.Position.Y - this.capMouseStart.Y));
            }
            base.OnMouseUp(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        protected bool StartResizing()
        {
            if (this.MouseInResizeArea())
            {
                this.capMouseStart = Cursor.Position;
                this.capOrgSize = this.Size;
                this.capResizing = true;
                base.Capture = true;
                return true;
            }
            return false;
        }

        protected override bool ShowWithoutActivation
        {
            get
            {
                return true;
            }
        }

        public bool Sizeable
        {
            get
            {
                return this.sizeable;
            }
            set
            {
                this.sizeable = value;
            }
        }
    }
}
