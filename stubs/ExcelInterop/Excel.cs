// Stand-in for Microsoft.Office.Interop.Excel (Excel automation, which needs Excel): the members the import screens call.
// Open reads the first sheets' cells of an .xlsx/.xls workbook through ExcelDataReader; nothing is ever written back.
using System;
using System.Collections.Generic;
using System.IO;
using ExcelDataReader;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlPlatform { xlMacintosh = 1, xlWindows = 2, xlMSDOS = 3 }

    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit() { }
    }

    public class Workbooks
    {
        // Opens the file read-only; the other arguments of Excel's Open are accepted and ignored.
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
            object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null,
            object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            var sheets = new List<Worksheet>();
            using (FileStream stream = File.Open(Filename, FileMode.Open, FileAccess.Read))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++) row[i] = reader.GetValue(i);
                        rows.Add(row);
                    }
                    sheets.Add(new Worksheet(rows));
                } while (reader.NextResult());
            }
            return new Workbook(sheets);
        }
    }

    public class Workbook
    {
        private readonly List<Worksheet> sheets;

        internal Workbook(List<Worksheet> sheets) { this.sheets = sheets; }

        public Sheets Sheets { get { return new Sheets(sheets); } }

        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null) { }
    }

    public class Sheets
    {
        private readonly List<Worksheet> sheets;

        internal Sheets(List<Worksheet> sheets) { this.sheets = sheets; }

        // 1-based, as in Excel.
        public object this[object index] { get { return sheets[Convert.ToInt32(index) - 1]; } }
    }

    public class Worksheet
    {
        internal readonly List<object[]> rows;

        internal Worksheet(List<object[]> rows) { this.rows = rows; }

        // From A1 to the last row and column that hold anything.
        public Range UsedRange
        {
            get
            {
                int last_row = 0, last_col = 0;
                for (int r = 0; r < rows.Count; r++)
                    for (int c = 0; c < rows[r].Length; c++)
                        if (rows[r][c] != null && rows[r][c].ToString().Length > 0)
                        {
                            last_row = Math.Max(last_row, r + 1);
                            last_col = Math.Max(last_col, c + 1);
                        }
                return new Range(this, 1, 1, last_row, last_col);
            }
        }

        public Range Cells { get { return new Range(this, 1, 1, rows.Count, 0); } }
    }

    public class Range
    {
        private readonly Worksheet sheet;
        private readonly int row, col, row_count, col_count;
        private readonly bool columns;

        internal Range(Worksheet sheet, int row, int col, int row_count, int col_count, bool columns = false)
        {
            this.sheet = sheet;
            this.row = row;
            this.col = col;
            this.row_count = row_count;
            this.col_count = col_count;
            this.columns = columns;
        }

        public Range Rows { get { return new Range(sheet, row, col, row_count, col_count); } }

        public Range Columns { get { return new Range(sheet, row, col, row_count, col_count, true); } }

        // Of Rows, how many rows; of Columns, how many columns.
        public int Count { get { return columns ? col_count : row_count; } }

        // The cell at (RowIndex, ColumnIndex), 1-based, relative to this range.
        public object this[object RowIndex, object ColumnIndex]
        {
            get { return new Range(sheet, row + Convert.ToInt32(RowIndex) - 1, col + Convert.ToInt32(ColumnIndex) - 1, 1, 1); }
        }

        // The value of the range's first cell: a string, double, bool or DateTime; null when empty.
        public object Value { get { return get_Value(null); } }

        public object get_Value(object RangeValueDataType)
        {
            if (row - 1 >= sheet.rows.Count) return null;
            object[] cells = sheet.rows[row - 1];
            return col - 1 < cells.Length ? cells[col - 1] : null;
        }
    }
}
