/*
 * Builds one header cell. Its text is trimmed or padded to the column width and wrapped in a
 * TextMesh Pro link whose id is the column index. AdaReport's header click handler parses that id
 * to pick the sort column.
 */
using Game.Util;
using System.Text;

namespace Game.UI.Session.Ada
{
    internal class ReportHeaderCell : IReportCell
    {
        /// <summary>
        /// One builder shared by all instances.
        /// </summary>
        private static StringBuilder _sb = new StringBuilder(128);
        public readonly int index;
        public readonly string rawtext;
        public readonly string text;
        /// <summary>
        /// Mouse-over text that AdaReport.GetMouseOver shows for this column.
        /// </summary>
        public readonly string mo;

        public ReportHeaderCell(int index, int width, string text, string mo, ReportCell.Alignment align = ReportCell.Alignment.Right)
        {
            this.index = index;
            this.rawtext = text;
            this.mo = mo;
            var trimmed = ReportCell.TrimOrPad(text, width, align);

            _sb.Append("<link=\"");
            _sb.Append(index);
            _sb.Append("\">");
            _sb.Append(trimmed);
            _sb.Append("</link>");
            this.text = _sb.ToStringAndReset();
        }

        // IReportCell
        public string GetText()
        {
            return text;
        }
    }
}
