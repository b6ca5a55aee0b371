/*
 * Measures and stretches a DataGridView by its visible columns only. It gives totals of width and
 * count, maps the nth visible column to its real index, and resizes by spreading the leftover
 * width across visible columns from a starting point.
 */
using System.Windows.Forms;

namespace MelsaRia.Tools.Extensions
{
    public static class DataGridViewEx
    {
        public static int VisibleColumnWidth(this DataGridView dgv)
        {
            int visibleColumnWidth = 0;

            for (int i = 0; i < dgv.ColumnCount; i++)
            {
                if (dgv.Columns[i].Visible)
                {
                    visibleColumnWidth += dgv.Columns[i].Width;
                }
            }

            return visibleColumnWidth;
        }

        public static int VisibleColumnCount(this DataGridView dgv)
        {
            int visibleColumns = 0;

            for (int i = 0; i < dgv.ColumnCount; i++)
            {
                if (dgv.Columns[i].Visible)
                {
                    visibleColumns++;
                }
            }

            return visibleColumns;
        }

        public static int ColumnIndex(this DataGridView dgv, int visibleColIndex)
        {
            int visibleColumns = 0;
            // Starting from the input means that when there are fewer visible columns than asked
            // for, the index comes back unchanged.
            int returnValue = visibleColIndex;

            for (int i = 0; i < dgv.ColumnCount; i++)
            {
                if (dgv.Columns[i].Visible)
                {
                    if (visibleColIndex == visibleColumns)
                    {
                        returnValue = i;
                        break;
                    }

                    visibleColumns++;
                }
            }

            return returnValue;
        }

        public static void ResizeVisibleColumns(this DataGridView dvg, int visibleStartIndex, int targetWidth)
        {
            int colWidth = dvg.VisibleColumnWidth();
            int visibleColumns = dvg.VisibleColumnCount();

            // This uses integer division, so the remainder is dropped and a negative result
            // shrinks columns. For visible widths 100, 100, 100, target 360 and start 0, (360 -
            // 300) / 4 gives 15, so each column grows to 115.
            int widthPerColumn = (targetWidth - colWidth) / (visibleColumns - visibleStartIndex + 1);

            for (int i = dvg.ColumnIndex(visibleStartIndex); i < dvg.ColumnCount; ++i)
            {
                if (dvg.Columns[i].Visible)
                {
                    dvg.Columns[i].Width = dvg.Columns[i].Width + widthPerColumn;
                }
            }
        }
    }
}
