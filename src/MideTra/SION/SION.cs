/*
 * SION, the studio's JSON-like text format. Parse turns text into Hashtable (tables), ArrayList
 * (lists), string, bool, null and numbers (int when it fits, else long, else double); Print writes
 * such values back as text that Parse reads. The grammar, beyond JSON:
 *   - table keys may be bare words ({name: "x"}), commas between entries and items are optional;
 *   - a bare word value other than true, false and null is read as a string;
 *   - "//" and "#" start a comment that runs to the end of the line.
 * Parse throws a FormatException naming the line of the first error.
 */
namespace MideTra.SION
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Parse and Print share nothing but PrintSettings, which are static, so a change there affects
    /// every later Print call in the program.
    /// </summary>
    public static class SION
    {
        public static class PrintSettings
        {
            // digits kept after the point for float and double values; below 0 prints them exactly
            public static int MaxFloatDoubleDecimalDigits = -1;
            /// <summary>
            /// Spaces per nesting level; Indent treats a negative value as 0.
            /// </summary>
            public static int IndentSpaces = 2;
        }

        /// <summary>
        /// Null, empty, or whitespace-and-comment-only text gives null; otherwise exactly one value
        /// must fill the text, so "1 2" throws at the 2.
        /// </summary>
        public static object Parse(string text)
        {
            var parser = new Parser(text);
            parser.SkipSpace();
            if (parser.AtEnd) { return null; }
            object value = parser.ReadValue();
            parser.SkipSpace();
            if (!parser.AtEnd) { throw parser.Error("text after the end of the value"); }
            return value;
        }

        public static string Print(object value)
        {
            var sb = new StringBuilder();
            PrintValue(sb, value, 0);
            return sb.ToString();
        }

        #region Parsing

        /// <summary>
        /// A single cursor over the text: each Read method starts with _pos on the first character
        /// of its value and leaves it just past that value, so callers chain reads without passing
        /// positions.
        /// </summary>
        private class Parser
        {
            private readonly string _s;
            private int _pos;

            public Parser(string s)
            {
                _s = s ?? "";
                _pos = 0;
            }

            public bool AtEnd { get { return _pos >= _s.Length; } }

            /// <summary>
            /// Counts the newlines before _pos to get a 1-based line; the exception is returned,
            /// not thrown, and each caller throws it.
            /// </summary>
            public FormatException Error(string message)
            {
                int line = 1;
                for (int i = 0; i < _pos && i < _s.Length; i++) { if (_s[i] == '\n') { line++; } }
                return new FormatException("SION: " + message + " at line " + line);
            }

            public void SkipSpace()
            {
                while (_pos < _s.Length)
                {
                    char c = _s[_pos];
                    // A byte order mark is skipped like whitespace, wherever it stands.
                    if (char.IsWhiteSpace(c) || c == '\uFEFF') { _pos++; }
                    else if (c == '#' || (c == '/' && _pos + 1 < _s.Length && _s[_pos + 1] == '/'))
                    {
                        // Stops on the newline without consuming it, and the outer loop then skips
                        // it as whitespace; a lone '/' ends the skip, and ReadValue rejects it
                        // because it is not a word character.
                        while (_pos < _s.Length && _s[_pos] != '\n') { _pos++; }
                    }
                    else { break; }
                }
            }

            // whitespace, comments and at most one comma
            private void SkipSeparator()
            {
                SkipSpace();
                // At most one comma is skipped: in [1,,2] the second comma reaches ReadValue and
                // throws as an unexpected character.
                if (_pos < _s.Length && _s[_pos] == ',') { _pos++; SkipSpace(); }
            }

            public object ReadValue()
            {
                SkipSpace();
                if (AtEnd) { throw Error("unexpected end of text"); }
                char c = _s[_pos];
                if (c == '{') { return ReadTable(); }
                if (c == '[') { return ReadList(); }
                if (c == '"') { return ReadString(); }
                // This is tested before words, so a value that starts with '-', '+', '.' or a
                // digit is always read as a number, even though IsWordChar accepts '-', '.' and
                // digits: -x gives the token "-" and throws bad number, and the list [1abc] reads
                // as 1 followed by the string abc.
                if (c == '-' || c == '+' || c == '.' || char.IsDigit(c)) { return ReadNumber(); }
                if (IsWordChar(c))
                {
                    string word = ReadWord();
                    // Only the exact lowercase words are literals; True or NULL stay strings.
                    switch (word)
                    {
                        case "true": return true;
                        case "false": return false;
                        case "null": return null;
                        default: return word;
                    }
                }
                throw Error("unexpected character '" + c + "'");
            }

            private Hashtable ReadTable()
            {
                var table = new Hashtable();
                _pos++; // {
                SkipSpace();
                while (true)
                {
                    if (AtEnd) { throw Error("table not closed"); }
                    // An empty table {} returns here at once, and a '}' is also accepted after a
                    // trailing comma, because SkipSeparator has already moved past the comma.
                    if (_s[_pos] == '}') { _pos++; return table; }
                    string key;
                    // Keys are quoted strings or bare words; a bare key may start with a digit, so
                    // {1: x} has the string key "1".
                    if (_s[_pos] == '"') { key = ReadString(); }
                    else if (IsWordChar(_s[_pos]) || _s[_pos] == '-') { key = ReadWord(); }
                    else { throw Error("expected a key"); }
                    SkipSpace();
                    // Either ':' or '=' separates a key from its value.
                    if (AtEnd || (_s[_pos] != ':' && _s[_pos] != '=')) { throw Error("expected ':' after key " + key); }
                    _pos++;
                    // A repeated key keeps the later value.
                    table[key] = ReadValue();
                    SkipSeparator();
                }
            }

            private ArrayList ReadList()
            {
                var list = new ArrayList();
                _pos++; // [
                SkipSpace();
                while (true)
                {
                    if (AtEnd) { throw Error("list not closed"); }
                    // As in tables, an empty list and a trailing comma before ']' are both
                    // allowed.
                    if (_s[_pos] == ']') { _pos++; return list; }
                    list.Add(ReadValue());
                    SkipSeparator();
                }
            }

            private static bool IsWordChar(char c)
            {
                // A bare word stops at any other character, so {name: hello world} reads name as
                // "hello" and then fails on world, which has no ':' after it.
                return char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '$' || c == '-';
            }

            private string ReadWord()
            {
                int start = _pos;
                while (_pos < _s.Length && IsWordChar(_s[_pos])) { _pos++; }
                return _s.Substring(start, _pos - start);
            }

            private string ReadString()
            {
                var sb = new StringBuilder();
                _pos++; // opening quote
                while (true)
                {
                    if (AtEnd) { throw Error("string not closed"); }
                    char c = _s[_pos++];
                    // Raw newlines and tabs inside the quotes are kept as they are; only a
                    // backslash starts an escape.
                    if (c == '"') { return sb.ToString(); }
                    if (c != '\\') { sb.Append(c); continue; }
                    if (AtEnd) { throw Error("string not closed"); }
                    char e = _s[_pos++];
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 't': sb.Append('\t'); break;
                        case 'r': sb.Append('\r'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            if (_pos + 4 > _s.Length) { throw Error("bad \\u escape"); }
                            sb.Append((char) int.Parse(_s.Substring(_pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            _pos += 4;
                            break;
                        default: sb.Append(e); break; // \" \\ \/ and any other character as itself
                    }
                }
            }

            /// <summary>
            /// The token runs over digits, '.', e and E, with a sign allowed first and right after
            /// e or E; any '.' or exponent makes it a double. A whole token tries int, then long,
            /// then double: 42 gives an int, 3000000000 a long, 99999999999999999999 the double
            /// 1E+20, and 1e3 the double 1000.
            /// </summary>
            private object ReadNumber()
            {
                int start = _pos;
                if (_s[_pos] == '-' || _s[_pos] == '+') { _pos++; }
                bool isFloat = false;
                while (_pos < _s.Length)
                {
                    char c = _s[_pos];
                    if (char.IsDigit(c)) { _pos++; }
                    else if (c == '.' || c == 'e' || c == 'E') { isFloat = true; _pos++; }
                    else if ((c == '-' || c == '+') && (_s[_pos - 1] == 'e' || _s[_pos - 1] == 'E')) { _pos++; }
                    else { break; }
                }
                string token = _s.Substring(start, _pos - start);
                if (!isFloat)
                {
                    int i;
                    if (int.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i)) { return i; }
                    long l;
                    if (long.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l)) { return l; }
                }
                double d;
                // A token that no type accepts, such as "." or "1.2.3", ends in the bad number
                // error.
                if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) { return d; }
                throw Error("bad number '" + token + "'");
            }
        }

        #endregion

        #region Printing

        private static void Indent(StringBuilder sb, int depth)
        {
            // depth counts nesting levels, so depth 2 with IndentSpaces 2 writes four spaces.
            sb.Append(' ', depth * System.Math.Max(0, PrintSettings.IndentSpaces));
        }

        /// <summary>
        /// A key prints bare only when it is a letter or '_' followed by letters, digits or '_',
        /// and is not true, false or null; keys such as "max-hp" or "1" are quoted, although Parse
        /// accepts both bare.
        /// </summary>
        private static bool IsBareKey(string key)
        {
            if (key.Length == 0 || !(char.IsLetter(key[0]) || key[0] == '_')) { return false; }
            foreach (char c in key)
            {
                if (!(char.IsLetterOrDigit(c) || c == '_')) { return false; }
            }
            return key != "true" && key != "false" && key != "null";
        }

        private static bool IsScalar(object value)
        {
            // Strings count as scalars, because string is neither IDictionary nor IList.
            return !(value is IDictionary) && !(value is IList);
        }

        private static void PrintValue(StringBuilder sb, object value, int depth)
        {
            if (value == null) { sb.Append("null"); return; }
            if (value is string) { PrintString(sb, (string) value); return; }
            if (value is bool) { sb.Append((bool) value ? "true" : "false"); return; }
            // float, double and decimal are caught before the IFormattable case so that they go
            // through PrintFloating; enums print as their quoted names, and the remaining
            // IFormattable values, such as int and long, print in invariant culture.
            if (value is float) { PrintFloating(sb, (float) value, true); return; }
            if (value is double) { PrintFloating(sb, (double) value, false); return; }
            if (value is decimal) { PrintFloating(sb, (double) (decimal) value, false); return; }
            if (value is Enum) { PrintString(sb, value.ToString()); return; }
            if (value is char) { PrintString(sb, value.ToString()); return; }
            if (value is IFormattable) { sb.Append(((IFormattable) value).ToString(null, CultureInfo.InvariantCulture)); return; }
            if (value is IDictionary) { PrintTable(sb, (IDictionary) value, depth); return; }
            if (value is IList) { PrintList(sb, (IList) value, depth); return; }
            // Any other object prints as its ToString text in quotes, so it reads back as a
            // string.
            PrintString(sb, value.ToString());
        }

        private static void PrintFloating(StringBuilder sb, double value, bool single)
        {
            // NaN and the infinities print as 0, because Parse would read NaN or Infinity back as
            // bare-word strings.
            if (double.IsNaN(value) || double.IsInfinity(value)) { sb.Append('0'); return; }
            int digits = PrintSettings.MaxFloatDoubleDecimalDigits;
            string text;
            if (digits >= 0)
            {
                // With digits set, the value is rounded (to at most 15 places, the most Math.Round
                // takes) and '#' drops trailing zeros: with digits 2, 3.14159 becomes 3.14, 2.5
                // stays 2.5 and 2.0 becomes 2, which Parse reads back as an int. A midpoint rounds
                // to even, so 0.125 gives 0.12.
                text = System.Math.Round(value, System.Math.Min(digits, 15)).ToString(digits > 0 ? "0." + new string('#', digits) : "0", CultureInfo.InvariantCulture);
            }
            else
            {
                // R gives text that reads back to the same value; a float is formatted as a float,
                // so 0.1f prints as 0.1 rather than the longer text of its double widening.
                text = single ? ((float) value).ToString("R", CultureInfo.InvariantCulture) : value.ToString("R", CultureInfo.InvariantCulture);
            }
            sb.Append(text);
        }

        private static void PrintString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') { sb.Append("\\u").Append(((int) c).ToString("x4")); }
                        else { sb.Append(c); }
                        break;
                }
            }
            sb.Append('"');
        }

        // keys are sorted so that the same data always prints the same text
        private static void PrintTable(StringBuilder sb, IDictionary table, int depth)
        {
            if (table.Count == 0) { sb.Append("{}"); return; }
            var keys = new string[table.Count];
            var values = new object[table.Count];
            int n = 0;
            foreach (DictionaryEntry entry in table)
            {
                // Keys of any type become their invariant text, so an int key 1 prints as the
                // quoted key "1" and reads back as a string.
                keys[n] = Convert.ToString(entry.Key, CultureInfo.InvariantCulture);
                values[n] = entry.Value;
                n++;
            }
            // Sorting the values along with the keys keeps each value beside its key; ordinal
            // order puts "B" before "a".
            Array.Sort(keys, values, StringComparer.Ordinal);
            // Tables always span lines, with one entry per line at depth + 1, the closing brace at
            // depth, and no commas, which Parse's optional separators accept.
            sb.Append("{\n");
            for (int i = 0; i < n; i++)
            {
                Indent(sb, depth + 1);
                if (IsBareKey(keys[i])) { sb.Append(keys[i]); } else { PrintString(sb, keys[i]); }
                sb.Append(": ");
                PrintValue(sb, values[i], depth + 1);
                sb.Append('\n');
            }
            Indent(sb, depth);
            sb.Append('}');
        }

        // lists of plain values stay on one line
        private static void PrintList(StringBuilder sb, IList list, int depth)
        {
            if (list.Count == 0) { sb.Append("[]"); return; }
            bool inline = true;
            // A single nested table or list anywhere in the list puts every item on its own line.
            foreach (var item in list) { if (!IsScalar(item)) { inline = false; break; } }
            if (inline)
            {
                sb.Append('[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) { sb.Append(", "); }
                    PrintValue(sb, list[i], depth);
                }
                sb.Append(']');
                return;
            }
            sb.Append("[\n");
            foreach (var item in list)
            {
                Indent(sb, depth + 1);
                PrintValue(sb, item, depth + 1);
                sb.Append('\n');
            }
            Indent(sb, depth);
            sb.Append(']');
        }

        #endregion
    }
}
