/*
 * Joins the text of each cell into one string, in array order and with no separator, so column
 * alignment comes only from each cell's own padding. ReportLine and ReportHeaderLine are typed
 * wrappers over the same joining.
 */
using Game.Util;
using System.Text;

namespace Game.UI.Session.Ada
{
    internal class ReportCellList<T> where T : IReportCell
    {
        private static StringBuilder _sb = new StringBuilder(128);

        public readonly string line;
        public readonly IReportCell[] cells;

        public ReportCellList(IReportCell[] cells) {
            this.cells = cells;
            var len = this.cells.Length;
            for (int i=0; i<len; i++)
            {
                _sb.Append(this.cells[i].GetText());
            }
            line = _sb.ToStringAndReset();
        }
    }

    internal class ReportLine : ReportCellList<ReportCell>
    {
        public ReportLine(ReportCell[] cells) : base(cells) {}
    }

    internal class ReportHeaderLine : ReportCellList<ReportHeaderCell>
    {
        public ReportHeaderLine(ReportHeaderCell[] cells) : base(cells) {}
    }
}
