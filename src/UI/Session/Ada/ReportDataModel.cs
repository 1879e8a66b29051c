/*
 * The data of one Ada report: its title, header cells and rows. Build prints the rows one per
 * line; Sort reorders them by a column (clicking the same column again reverses the order).
 */
using System;
using System.Collections.Generic;
using System.Text;
using Game.Util;

namespace Game.UI.Session.Ada
{
    internal class ReportDataModel
    {
        [Flags]
        public enum Options
        {
            InitialSortNone = 0,
            InitialSortAscending = 1,
            InitialSortDescending = 2
        }

        public readonly string title;
        public readonly ReportHeaderLine header;
        public readonly List<ReportLine> rows = new List<ReportLine>();
        private readonly Options _options;

        private int _sortcolumn = -1;
        private bool _sortascending;

        private static StringBuilder _sb = new StringBuilder(1024);

        public ReportDataModel(string title, Options options, params ReportHeaderCell[] header)
        {
            this.title = title;
            _options = options;
            this.header = new ReportHeaderLine(header);
        }

        public int columns
        {
            get { return header.cells.Length; }
        }

        public bool IsOptionSet(Options option)
        {
            return (_options & option) == option;
        }

        public void AddCells(params ReportCell[] cells)
        {
            rows.Add(new ReportLine(cells));
        }

        public string Build()
        {
            for (int i = 0; i < rows.Count; i++)
            {
                if (i > 0)
                {
                    _sb.Append('\n');
                }
                _sb.Append(rows[i].line);
            }
            return _sb.ToStringAndReset();
        }

        /// <summary>
        /// Sorts by column, ascending the first time a column is picked, reversed when the same
        /// column is picked again.
        /// </summary>
        public void Sort(int column)
        {
            bool ascending = (column == _sortcolumn) ? !_sortascending : true;
            Sort(column, ascending);
        }

        public void Sort(int column, bool ascending)
        {
            _sortcolumn = column;
            _sortascending = ascending;

            // insertion sort keeps rows with equal keys in their order
            for (int i = 1; i < rows.Count; i++)
            {
                var row = rows[i];
                int j = i - 1;
                while (j >= 0 && Compare(rows[j], row, column, ascending) > 0)
                {
                    rows[j + 1] = rows[j];
                    j--;
                }
                rows[j + 1] = row;
            }
        }

        private static int Compare(ReportLine a, ReportLine b, int column, bool ascending)
        {
            var ca = (column < a.cells.Length) ? a.cells[column] as ReportCell : null;
            var cb = (column < b.cells.Length) ? b.cells[column] as ReportCell : null;
            int result;
            if (ca == null || cb == null)
            {
                result = (ca == null ? 0 : 1) - (cb == null ? 0 : 1);
            }
            else if (ca.number.HasValue && cb.number.HasValue)
            {
                result = ca.number.Value.CompareTo(cb.number.Value);
            }
            else
            {
                result = string.Compare(ca.rawtext, cb.rawtext, StringComparison.OrdinalIgnoreCase);
            }
            return ascending ? result : -result;
        }
    }
}
