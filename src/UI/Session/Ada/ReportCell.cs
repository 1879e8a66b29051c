/*
 * One cell of an Ada report row: its value as text, trimmed or padded with spaces to the column
 * width (monospace printout), plus the raw value that sorting by this column compares. Numbers and
 * money sort by value, text alphabetically.
 */
using System;
using System.Text;
using Game.Services;
using Game.Session.Sim;
using Game.Util;

namespace Game.UI.Session.Ada
{
    internal class ReportCell : IReportCell
    {
        public enum Alignment
        {
            Left,
            Right
        }

        private const int TAB_SIZE = 4;

        public readonly int width;
        public readonly string text;
        /// <summary>
        /// Sort key of a number or money cell; null for text cells.
        /// </summary>
        public readonly double? number;
        public readonly string rawtext;

        public ReportCell(int width, string text, Alignment align = Alignment.Left)
        {
            this.width = width;
            this.rawtext = text ?? string.Empty;
            this.text = TrimOrPad(this.rawtext, width, align);
        }

        public ReportCell(int width, int value)
            : this(width, Loc.FormatNumber(value), Alignment.Right)
        {
            number = value;
        }

        public ReportCell(int width, Money value)
            : this(width, Loc.MoneyAda(value), Alignment.Right)
        {
            number = value.value;
        }

        /// <summary>
        /// A number shown with at most the given decimals (whole numbers without any).
        /// </summary>
        public ReportCell(int width, float value, int decimals)
            : this(width, value.FormatAsIntOrWithPrecision(decimals), Alignment.Right)
        {
            number = value;
        }

        public string GetText()
        {
            return text;
        }

        /// <summary>
        /// Cuts text to width, or pads it with spaces on the right (Left) or on the left (Right).
        /// </summary>
        public static string TrimOrPad(string text, int width, Alignment align)
        {
            text = text ?? string.Empty;
            if (text.Length >= width)
            {
                return text.Substring(0, width);
            }
            return (align == Alignment.Left) ? text.PadRight(width) : text.PadLeft(width);
        }

        /// <summary>
        /// Free text for the printout: tabs become spaces up to the next tab stop, since the
        /// printout font has fixed-width columns. Text without tabs is returned as it is.
        /// </summary>
        public static string MaybeExpandText(string text)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf('\t') < 0)
            {
                return text ?? string.Empty;
            }

            var sb = new StringBuilder(text.Length + 16);
            int column = 0;
            foreach (char c in text)
            {
                if (c == '\t')
                {
                    do
                    {
                        sb.Append(' ');
                        column++;
                    } while (column % TAB_SIZE != 0);
                }
                else
                {
                    sb.Append(c);
                    column = (c == '\n') ? 0 : column + 1;
                }
            }
            return sb.ToString();
        }
    }
}
