/*
 * Lays out Cell panels in a grid described by Rows. CalcLayout first measures each row height and
 * column width from the cells' controls or forced sizes, spreading a spanning cell's width over
 * its columns. It then hands the panel's spare width to the autogrow column, or spreads it over
 * all columns. Finally it resizes the panel and re-adds every cell at its computed position.
 * GenerateTabindex numbers the cells column by column, and a size change reruns the layout only
 * when an autogrow column exists.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Renterel.Controls
{
	public class TablePanel : RenterelPanel
	{
        public bool Fill;
        public int CellPadding;
        /// <summary>
        /// Guards against re-entry: CalcLayout sets Width and Height, which raises OnSizeChanged,
        /// which calls CalcLayout again when there is an autogrow column; the nested call returns
        /// immediately.
        /// </summary>
        private bool PerformingLayout;
        public new Size MinimumSize = new Size(0, 0);
        public List<Row> Rows = new List<Row>();
        /// <summary>
        /// A value of -1 means no autogrow column. CalcLayout sets it from any cell marked AutoGrow
        /// and never resets it to -1.
        /// </summary>
        public int AutogrowColumn = -1;

        public TablePanel()
        {
            Margin = new Padding(0);
            Padding = new Padding(0);
        }

        public void CalcLayout()
        {
            if (PerformingLayout)
                return;

            PerformingLayout = true;

            List<int> rowheight = new List<int>();
            List<int> colwidth = new List<int>();

            for (int rowIndex = 0; rowIndex < Rows.Count; rowIndex++)
            {
                while (rowheight.Count <= rowIndex)
                    rowheight.Add(0);

                // colOffset counts the extra columns used by earlier spans in this row, so col +
                // colOffset is the grid column. For example, after a cell with colspan 2, the next
                // cell (col 1) lands in grid column 2.
                int colOffset = 0;
                Row row = Rows[rowIndex];
                for (int col = 0; col < row.Cells.Count; col++)
                {
                    Cell cell = row.Cells[col];
                    // A colspan below 1 is treated as 1.
                    cell.colspan = Math.Max(1, cell.colspan);

                    // Remember the column that takes up the remaining width.
                    if (cell.AutoGrow)
                        AutogrowColumn = col + colOffset;

                    // Make sure enough columns are defined (including colspan).
                    while (colwidth.Count <= col + colOffset + cell.colspan)
                        colwidth.Add(0);

                    // Minimum size of the cell: extent of all controls plus padding.
                    int cellwidth = 0;
                    int cellheight = 0;
                    foreach (Control ctl in cell.Controls)
                    {
                        // A cell's natural size is the farthest right and bottom edge of its
                        // controls, measured from their positions, plus padding on both sides.
                        cellwidth = Math.Max(cellwidth, ctl.Location.X + ctl.Width + 2 * CellPadding);
                        cellheight = Math.Max(cellheight, ctl.Location.Y + ctl.Height + 2 * CellPadding);
                    }

                    // Take forced dimensions (if set) into account.
                    if (cell.CellHeight > 0)
                        cellheight = cell.CellHeight + 2 * CellPadding;

                    // A forced width wins. An autogrow cell is instead measured as the sum of its
                    // controls' minimum widths, at least 10 px, because it receives the spare
                    // width later.
                    if (cell.CellWidth > 0)
                    {
                        cellwidth = cell.CellWidth + 2 * CellPadding;
                    }
                    else if (col + colOffset == AutogrowColumn)
                    {
                        int minimumWidth = 0;
                        foreach (Control ctl in cell.Controls)
                            minimumWidth += ctl.MinimumSize.Width;

                        cellwidth = (minimumWidth <= 10) ? 10 : minimumWidth;
                    }

                    // A row is as tall as its tallest cell.
                    rowheight[rowIndex] = Math.Max(rowheight[rowIndex], cellheight);

                    // Width already available in the spanned columns.
                    int defined_width = 0;
                    for (int i = 0; i < cell.colspan; i++)
                        defined_width += colwidth[col + colOffset + i];

                    // Widen the spanned columns where needed.
                    int width_extension = cellwidth - defined_width;
                    // A shortfall is split evenly over the spanned columns, and the remainder goes
                    // to the first of them. Example: a 100 px cell over three empty columns gives
                    // each 33, then the first gets the leftover 1, so 34, 33 and 33.
                    if (width_extension > 0)
                    {
                        int width_delta = width_extension / cell.colspan;
                        for (int i = 0; i < cell.colspan; i++)
                        {
                            colwidth[col + colOffset + i] += width_delta;
                            width_extension -= width_delta;
                        }

                        if (width_extension > 0)
                            colwidth[col + colOffset] += width_extension;
                    }

                    // Next column
                    colOffset += cell.colspan - 1;
                }
            }

            // Combine required width and height.
            int width = 0;
            int height = 0;
            for (int i = 0; i < colwidth.Count; i++)
                width += colwidth[i];

            for (int i = 0; i < rowheight.Count; i++)
                height += rowheight[i];

            // Distribute the remaining width over the columns.
            if (width < Width)
            {
                // All spare width goes to the autogrow column. Otherwise it is spread evenly and
                // the rest goes to column 0. Example: 10 spare over 3 columns gives 3 each while
                // the remainder stays above 3, then column 0 gets the last 1, so 4, 3 and 3.
                if (AutogrowColumn >= 0)
                {
                    colwidth[AutogrowColumn] += Width - width;
                    width = Width;
                }
                else if (colwidth.Count > 0)
                {
                    int remaining = Width - width;
                    int delta = remaining / colwidth.Count;
                    for (int i = 0; i < colwidth.Count && remaining > delta; i++, remaining -= delta)
                        colwidth[i] += delta;

                    if (remaining > 0)
                        colwidth[0] += remaining;

                    width = Width;
                }
            }

            // The width becomes the content width or the previous width, whichever is larger, when
            // at least one column exists. The height is always the sum of the row heights.
            Width = width;
            Height = height;

            // Position the cells.
            Controls.Clear();
            int x = 0;
            int y = 0;
            for (int rowIndex = 0; rowIndex < Rows.Count; rowIndex++)
            {
                Row row = Rows[rowIndex];
                x = 0;
                int colOffset = 0;
                for (int col = 0; col < row.Cells.Count; col++)
                {
                    Cell cell = row.Cells[col];
                    int cellwidth = 0;
                    for (int i = 0; i < cell.colspan; i++)
                        cellwidth += colwidth[col + colOffset + i];

                    // Each cell sits inside its grid slot, inset by CellPadding on every side.
                    cell.Location = new Point(x + CellPadding, y + CellPadding);
                    cell.Size = new Size(cellwidth - 2 * CellPadding, rowheight[rowIndex] - 2 * CellPadding);

                    // When the autogrow column lies within this cell's span, the first control is
                    // stretched to the cell's right edge, keeping its left offset.
                    if (AutogrowColumn >= col + colOffset && AutogrowColumn < col + colOffset + cell.colspan && cell.Controls.Count > 0)
                        cell.Controls[0].Width = cellwidth - 2 * CellPadding - cell.Controls[0].Left;

                    // Only the first control is centered, and only horizontally; its Top is kept.
                    if (cell.Align == "center" && cell.Controls.Count > 0)
                        cell.Controls[0].Location = new Point((cell.Width - cell.Controls[0].Width) / 2, cell.Controls[0].Top);

                    Controls.Add(cell);
                    x += cellwidth;
                    colOffset += cell.colspan - 1;
                }
                y += rowheight[rowIndex];
            }

            PerformingLayout = false;
        }

        /// <summary>
        /// Numbers the cells column by column, using each cell's starting grid column. With 3 rows,
        /// the cell starting in row 1, column 2 gets 2 * 3 + 1 = 7.
        /// </summary>
        public void GenerateTabindex()
        {
            for (int rowIndex = 0; rowIndex < Rows.Count; rowIndex++)
            {
                Row row = Rows[rowIndex];
                int col = 0;
                for (int i = 0; i < row.Cells.Count; i++)
                {
                    Cell cell = row.Cells[i];
                    cell.TabIndex = col * Rows.Count + rowIndex;
                    col += cell.colspan;
                }
            }
        }

        /// <summary>
        /// Only an autogrow layout depends on the panel's width, so other layouts are not
        /// recomputed on resize.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (AutogrowColumn >= 0)
                CalcLayout();
        }

        /// <summary>
        /// Cells in left-to-right order; a spanning cell takes the place of several columns.
        /// </summary>
        public class Row
        {
            public List<Cell> Cells = new List<Cell>();
        }

        /// <summary>
        /// CellHeight and CellWidth force a size when greater than 0, with padding added. AutoGrow
        /// marks the column that takes spare width, and an Align of "center" centers the first
        /// control.
        /// </summary>
        public class Cell : RenterelPanel
        {
            public int CellHeight;
            public int CellWidth;
            public bool AutoGrow;
            public int colspan = 1;
            public string Align = "";

            public Cell()
            {
                Margin = new Padding(0);
            }
        }
	}
}
