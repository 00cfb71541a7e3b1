// Stand-in for DevExpress.Spreadsheet (DevExpress spreadsheet document API): an in-memory workbook of worksheets, cells
// and named styles that keeps what is set on it. It writes no Excel file: SaveDocument writes CSV only.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace DevExpress.Spreadsheet
{
    public enum DocumentFormat
    {
        Undefined,
        Xls,
        OpenXml,
        Csv,
    }

    public enum SpreadsheetFontStyle
    {
        Regular,
        Bold,
        Italic,
        BoldItalic,
    }

    public enum SpreadsheetHorizontalAlignment
    {
        General,
        Left,
        Center,
        Right,
    }

    public enum FillType
    {
        Pattern,
        Gradient,
    }

    public enum PatternType
    {
        None,
        Solid,
    }

    public enum BorderLineStyle
    {
        None,
        Thin,
        Medium,
        Thick,
    }

    public class SpreadsheetFont
    {
        public bool Bold { get; set; }

        public double Size { get; set; } = 11;

        public Color Color { get; set; } = Color.Black;

        /// <summary>
        /// Italic is lost in this stub: setting Italic reads back as Regular and BoldItalic as
        /// Bold, whereas the DevExpress font keeps italic apart from bold.
        /// </summary>
        public SpreadsheetFontStyle FontStyle
        {
            get => Bold ? SpreadsheetFontStyle.Bold : SpreadsheetFontStyle.Regular;
            set => Bold = value is SpreadsheetFontStyle.Bold or SpreadsheetFontStyle.BoldItalic;
        }
    }

    public class Alignment
    {
        public SpreadsheetHorizontalAlignment Horizontal { get; set; }
    }

    public class Fill
    {
        public Color BackgroundColor { get; set; } = Color.Empty;

        public FillType FillType { get; set; }

        public PatternType PatternType { get; set; }
    }

    public class Borders
    {
        public Color Color { get; private set; } = Color.Empty;

        public BorderLineStyle LineStyle { get; private set; }

        public void SetAllBorders(Color color, BorderLineStyle lineStyle)
        {
            Color = color;
            LineStyle = lineStyle;
        }
    }

    public class Style
    {
        internal Style(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public SpreadsheetFont Font { get; } = new SpreadsheetFont();

        public Alignment Alignment { get; } = new Alignment();

        public Fill Fill { get; } = new Fill();

        public Borders Borders { get; } = new Borders();
    }

    public class StyleCollection
    {
        private readonly Dictionary<string, Style> styles = new Dictionary<string, Style>();

        internal StyleCollection()
        {
            Add("Normal");
        }

        public Style this[string name] => styles.TryGetValue(name, out Style style) ? style : null;

        public Style Add(string name)
        {
            var style = new Style(name);
            styles[name] = style;
            return style;
        }
    }

    public class Cell
    {
        private readonly Worksheet worksheet;

        internal Cell(Worksheet worksheet, int rowIndex, int columnIndex)
        {
            this.worksheet = worksheet;
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public int RowIndex { get; }

        public int ColumnIndex { get; }

        public object Value { get; private set; }

        public Style Style { get; set; }

        public string NumberFormat { get; set; }

        public double ColumnWidth
        {
            get => worksheet.GetColumnWidth(ColumnIndex);
            set => worksheet.SetColumnWidth(ColumnIndex, value);
        }

        public double ColumnWidthInCharacters => ColumnWidth / 7d;

        public void SetValue(object value) => Value = value;

        /// <summary>
        /// An Excel number format is passed to .NET formatting with only AM/PM rewritten, so other
        /// Excel-only format codes can print differently here than in DevExpress, which applies
        /// Excel number-format rules.
        /// </summary>
        internal string Text => Value is IFormattable f
            ? f.ToString(NumberFormat == null ? null : ToNetFormat(NumberFormat), CultureInfo.InvariantCulture)
            : Convert.ToString(Value, CultureInfo.InvariantCulture);

        private static string ToNetFormat(string format) => format.Replace("AM/PM", "tt");
    }

    public class Worksheet
    {
        private readonly Dictionary<(int Row, int Column), Cell> cells = new Dictionary<(int Row, int Column), Cell>();
        private readonly Dictionary<int, double> columnWidths = new Dictionary<int, double>();

        internal Worksheet(IWorkbook workbook, string name)
        {
            Workbook = workbook;
            Name = name;
        }

        public IWorkbook Workbook { get; }

        public string Name { get; set; }

        public Cell this[int rowIndex, int columnIndex]
        {
            get
            {
                if (!cells.TryGetValue((rowIndex, columnIndex), out Cell cell))
                    cells[(rowIndex, columnIndex)] = cell = new Cell(this, rowIndex, columnIndex);
                return cell;
            }
        }

        internal double GetColumnWidth(int column) => columnWidths.TryGetValue(column, out double width) ? width : 64;

        internal void SetColumnWidth(int column, double width) => columnWidths[column] = width;

        internal IEnumerable<Cell> Cells => cells.Values;
    }

    public class WorksheetCollection
    {
        private readonly IWorkbook workbook;
        private readonly List<Worksheet> sheets = new List<Worksheet>();

        internal WorksheetCollection(IWorkbook workbook)
        {
            this.workbook = workbook;
            Add("Sheet1");
        }

        public Worksheet this[int index] => sheets[index];

        public int Count => sheets.Count;

        public Worksheet ActiveWorksheet { get; set; }

        public Worksheet Add(string name)
        {
            var sheet = new Worksheet(workbook, name);
            sheets.Add(sheet);
            ActiveWorksheet ??= sheet;
            return sheet;
        }

        public void RemoveAt(int index)
        {
            Worksheet removed = sheets[index];
            sheets.RemoveAt(index);
            if (ReferenceEquals(ActiveWorksheet, removed))
                ActiveWorksheet = sheets.FirstOrDefault();
        }
    }

    public class DocumentProperties
    {
        public string Author { get; set; }

        public DateTime Created { get; set; }

        public string LastModifiedBy { get; set; }
    }

    public class CsvExportOptions
    {
        public Encoding Encoding { get; set; } = Encoding.UTF8;
    }

    public class WorkbookExportOptions
    {
        public CsvExportOptions Csv { get; } = new CsvExportOptions();
    }

    public class WorkbookOptions
    {
        public WorkbookExportOptions Export { get; } = new WorkbookExportOptions();
    }

    public interface IWorkbook
    {
        StyleCollection Styles { get; }
        WorksheetCollection Worksheets { get; }
        DocumentProperties DocumentProperties { get; }
        WorkbookOptions Options { get; }
        void SaveDocument(Stream stream, DocumentFormat format);
    }

    public class Workbook : IWorkbook
    {
        public Workbook()
        {
            Worksheets = new WorksheetCollection(this);
        }

        public StyleCollection Styles { get; } = new StyleCollection();

        public WorksheetCollection Worksheets { get; }

        public DocumentProperties DocumentProperties { get; } = new DocumentProperties();

        public WorkbookOptions Options { get; } = new WorkbookOptions();

        public void SaveDocument(Stream stream, DocumentFormat format)
        {
            if (format != DocumentFormat.Csv)
                throw new NotSupportedException($"The DevExpress stand-in does not write {format} documents.");
            Worksheet sheet = Worksheets.ActiveWorksheet;
            using var writer = new StreamWriter(stream, Options.Export.Csv.Encoding, 1024, leaveOpen: true);
            if (sheet == null)
                return;
            foreach (IGrouping<int, Cell> row in sheet.Cells.GroupBy(c => c.RowIndex).OrderBy(g => g.Key))
            {
                int last = row.Max(c => c.ColumnIndex);
                writer.WriteLine(string.Join(",", Enumerable.Range(0, last + 1).Select(i =>
                {
                    string text = row.FirstOrDefault(c => c.ColumnIndex == i)?.Text ?? string.Empty;
                    return text.Contains(',') || text.Contains('"') ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
                })));
            }
        }
    }
}
