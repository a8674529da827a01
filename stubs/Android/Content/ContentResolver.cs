// Stands in for android.content.ContentResolver over the phone's SMS provider: a query of
// content://sms/inbox gives the received messages whose columns meet the selection, a list of
// "column op ?" terms joined by AND (op one of =, <, <=, >, >=), with the arguments in order.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Database;
using Android.StandIn;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            if (uri.ToString() != "content://sms/inbox")
            {
                // Android answers null for a provider it does not know.
                return null;
            }

            IEnumerable<Dictionary<string, object>> rows = Phone.Inbox();
            var terms = string.IsNullOrWhiteSpace(selection) ? new string[0] : Regex.Split(selection.Trim(), @"\s+AND\s+", RegexOptions.IgnoreCase);
            for (int i = 0; i < terms.Length; i++)
            {
                var term = Regex.Match(terms[i], @"^(\w+)\s*(>=|<=|=|>|<)\s*\?$");
                if (!term.Success)
                {
                    throw new Java.Lang.IllegalArgumentException("Unsupported selection: " + terms[i]);
                }
                string column = term.Groups[1].Value, op = term.Groups[2].Value;
                decimal argument = decimal.Parse(selectionArgs[i], CultureInfo.InvariantCulture);
                rows = rows.Where(row =>
                {
                    int compared = Convert.ToDecimal(row[column], CultureInfo.InvariantCulture).CompareTo(argument);
                    return op == "=" ? compared == 0 : op == "<" ? compared < 0 : op == "<=" ? compared <= 0 : op == ">" ? compared > 0 : compared >= 0;
                });
            }

            var columns = projection ?? rows.FirstOrDefault()?.Keys.ToArray() ?? new string[0];
            var ordered = (sortOrder ?? "").Trim().ToUpperInvariant().EndsWith("DESC") ? rows.OrderByDescending(r => r["date"]) : rows.OrderBy(r => r["date"]);
            return new RowCursor(columns, ordered.Select(r => columns.Select(c => r[c]).ToArray()).ToList());
        }

        private sealed class RowCursor : Java.Lang.Object, ICursor
        {
            private readonly string[] _columns;
            private readonly List<object[]> _rows;
            private int _position = -1;

            public RowCursor(string[] columns, List<object[]> rows)
            {
                _columns = columns;
                _rows = rows;
            }

            public int Count => _rows.Count;
            public bool MoveToNext() => ++_position < _rows.Count;
            public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);
            public string GetString(int columnIndex) => Convert.ToString(_rows[_position][columnIndex], CultureInfo.InvariantCulture);
            public int GetInt(int columnIndex) => Convert.ToInt32(_rows[_position][columnIndex], CultureInfo.InvariantCulture);
            public long GetLong(int columnIndex) => Convert.ToInt64(_rows[_position][columnIndex], CultureInfo.InvariantCulture);
            public void Close() => Dispose();
        }
    }
}
