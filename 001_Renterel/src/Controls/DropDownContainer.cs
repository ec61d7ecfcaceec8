/*
 * Borderless, topmost tool window that shows a supplied control directly under another control and
 * closes itself when focus or a mouse press leaves both. The constructor places the content above
 * panel1 and registers the form as an application message filter. PreFilterMessage watches each
 * message and, on a press outside the popup and outside dropDownParent, raises DropStateChange
 * with Closing and then closes. OnClosing unregisters the filter and detaches the content so it
 * outlives the form. Only Closing is ever raised here.
 */
using System;

using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using Renterel.Utils;

namespace Renterel.Controls
{
    internal sealed class DropDownContainer : Renterel.Controls.DropDownContainerBase, IMessageFilter
    {
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_MBUTTONDOWN = 0x0207;
        private const int WM_NCLBUTTONDOWN = 0x00A1;
        private const int WM_NCRBUTTONDOWN = 0x00A4;
        private const int WM_NCMBUTTONDOWN = 0x00A7;

        private Control dropDownParent;
        private Control dropDownContent;

        public bool ShowSearch
        {
            get { return cmdSearch.Visible; }
            set { cmdSearch.Visible = value; }
        }

        public DropDownContainer(Control dropDownParent, Control dropDownContent)
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;

            // Paired with RemoveMessageFilter in OnClosing, so the filter sees the application's
            // messages only while the popup is open.
            Application.AddMessageFilter(this);

            this.dropDownParent = dropDownParent;
            this.dropDownContent = dropDownContent;
            // dropDownParent.Location is relative to its Parent, so it is offset by the height and
            // converted through the Parent. For example, a control at (10, 20) with height 21
            // gives (10, 41) before PointToScreen. Parent must not be null.
            Point location = dropDownParent.Location;
            location.Offset(0, dropDownParent.Size.Height);
            Location = dropDownParent.Parent.PointToScreen(location);

            this.Controls.Add(dropDownContent);

            panel1.Dock = DockStyle.Bottom;

            dropDownContent.Location = new Point(0, 0);
            dropDownContent.Size = new Size(Size.Width, Size.Height - panel1.Size.Height);
            dropDownContent.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        }

        #region Events
        protected override void CloseButtonClick(Object sender, EventArgs e)
        {
            OnDropStateChange(eDropState.Closing);
            Close();
        }

        #region IMessageFilter Members

        public bool PreFilterMessage(ref Message m)
        {
            if (IsDisposed)
                return false;

            if (Visible)
            {
                // If the popup is visible but not the active form, and FormUtils.IsChildOf finds
                // the focussed control outside dropDownParent, the popup closes before any click
                // test.
                if (ActiveForm == null || !ActiveForm.Equals(this))
                {
                    Control focussed = FormUtils.GetFocussedControl();

                    if (!FormUtils.IsChildOf(focussed, dropDownParent))
                    {
                        OnDropStateChange(eDropState.Closing);
                        Close();

                        return false;
                    }
                }
            }
            
            switch (m.Msg)
            {
                case WM_LBUTTONDOWN:
                case WM_RBUTTONDOWN:
                case WM_MBUTTONDOWN:
                    {
                        // LParam packs x in the low 16 bits and y in the high 16, and the Int16
                        // casts keep negative coordinates; for example, 0xFFFB0064 gives (100,
                        // -5).
                        Point pt = new Point((Int16)m.LParam.ToInt32(), (Int16)(m.LParam.ToInt32() >> 16));
                        Win32.ClientToScreen(m.HWnd, ref pt);
                        
                        Point cp = this.PointToScreen(new Point(0, 0));
                        Point ds = this.PointToScreen(new Point(this.Size));
                        
                        // Bounds are inclusive. With the popup at screen (100, 200) and size
                        // 150x80, ds is (250, 280), so a press at x 250 counts as inside and one
                        // at x 251 falls through to the dropDownParent test.
                        if (pt.X < cp.X || pt.X > ds.X || pt.Y < cp.Y || pt.Y > ds.Y)
                        {
                            cp = dropDownParent.PointToScreen(new Point(0, 0));
                            ds = dropDownParent.PointToScreen(new Point(dropDownParent.Size));
                            
                            // A press on dropDownParent itself leaves the popup open; only a press
                            // outside both rectangles closes it.
                            if (pt.X < cp.X || pt.X > ds.X || pt.Y < cp.Y || pt.Y > ds.Y)
                            {
                                OnDropStateChange(eDropState.Closing);
                                Close();
                            }
                        }
                    } break;

                case WM_NCLBUTTONDOWN:
                case WM_NCRBUTTONDOWN:
                case WM_NCMBUTTONDOWN:
                    {
                        // Non-client presses already carry screen coordinates, so no
                        // ClientToScreen conversion is done.
                        Point pt = new Point((Int16)m.LParam.ToInt32(), (Int16)(m.LParam.ToInt32() >> 16));
                        Point cp = this.PointToScreen(new Point(0, 0));
                        Point ds = this.PointToScreen(new Point(this.Size));
                        
                        if (pt.X < cp.X || pt.X > ds.X || pt.Y < cp.Y || pt.Y > ds.Y)
                        {
                            cp = dropDownParent.PointToScreen(new Point(0, 0));
                            ds = dropDownParent.PointToScreen(new Point(dropDownParent.Size));

                            if (pt.X < cp.X || pt.X > ds.X || pt.Y < cp.Y || pt.Y > ds.Y)
                            {
                                OnDropStateChange(eDropState.Closing);
                                Close();
                            }
                        }
                    } break;
            }

            // Always false, so no message is swallowed and the filter only observes.
            return false;
        }

        public delegate void DropWindowArgs(eDropState state);
        public enum eDropState
        {
            Closed, Closing, Dropping, Dropped
        };
        
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // The tool-window style keeps the popup off the taskbar and the Alt+Tab list, and
                // topmost keeps it above other windows.
                cp.ExStyle |= ((int)WinExStyle.WS_EX_TOOLWINDOW | (int)WinExStyle.WS_EX_TOPMOST | (int)WinExStyle.WS_EX_WINDOWEDGE);
                return cp;
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }

        #endregion

        public override void OnResize(ResizeEventArgs e)
        {
            e.ContentSize = this.dropDownContent.Size;
            base.OnResize(e);
        }

        public event DropWindowArgs DropStateChange;

        private void OnDropStateChange(eDropState state)
        {
            if (DropStateChange != null) DropStateChange(state);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Subtracting one from width and height keeps the gray border inside the client area,
            // since DrawRectangle covers width + 1 pixels.
            e.Graphics.DrawRectangle(Pens.Gray, new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1));
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            Application.RemoveMessageFilter(this);

            if (dropDownContent != null)
            {
                // Removing the content first keeps it from being disposed along with the form's
                // child controls, so the caller can reuse it.
                this.Controls.Remove(dropDownContent);
                dropDownContent = null;
            }

            base.OnClosing(e);
        }
        #endregion
    }

}
