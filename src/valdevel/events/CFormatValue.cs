/*
 * Holds a row index with foreground and background colours for one row.
 */
using System.Drawing;

namespace SelveZa.valdevel.events
{
   public class CFormatValue
    {
        public int RowIndex { get; set; }

        public Color ForeColor { get; set; }

        public Color BackColor { get; set; }
    }
}
