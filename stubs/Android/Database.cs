// Stand-in for Android.Database: a cursor over rows that a query returned.
using System;
using System.Collections.Generic;

namespace Android.Database
{
    public interface ICursor
    {
        int Count { get; }
        bool MoveToFirst();
        bool MoveToNext();
        bool MoveToPosition(int position);
        string GetString(int columnIndex);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        void Close();
    }

    /// <summary>Starts before the first row.</summary>
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        readonly List<object[]> rows;
        int position = -1;

        /// <summary>
        /// Android's MatrixCursor is public to build from column names and is filled row by row,
        /// but this one only takes ready rows and has no column names.
        /// </summary>
        internal MatrixCursor(List<object[]> rows)
        {
            this.rows = rows;
        }

        public int Count { get { return rows.Count; } }

        public bool MoveToFirst() { return MoveToPosition(0); }

        public bool MoveToNext() { return MoveToPosition(position + 1); }

        public bool MoveToPosition(int position)
        {
            this.position = Math.Max(-1, Math.Min(position, rows.Count));
            return this.position >= 0 && this.position < rows.Count;
        }

        public string GetString(int columnIndex)
        {
            return rows[position][columnIndex]?.ToString();
        }

        public int GetInt(int columnIndex) { return (int)GetLong(columnIndex); }

        public long GetLong(int columnIndex)
        {
            return Convert.ToInt64(rows[position][columnIndex]);
        }

        public void Close()
        {
        }
    }
}
