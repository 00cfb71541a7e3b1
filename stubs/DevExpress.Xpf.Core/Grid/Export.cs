// Stand-in for the export methods of DevExpress.Xpf.Grid views (DevExpress WPF data grid): delimited-text exports write
// the rows of the grid's items source, column by column; the stand-in writes no other file formats.
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.Export;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Grid
{
    public abstract partial class DataViewBase
    {
        private void WriteDelimited(Stream stream, string separator, Action<CustomizeCellEventArgs> customizeCell)
        {
            var grid = DataControl as GridControl;
            // Columns are taken in collection order, not by VisibleIndex, and rows come straight
            // from ItemsSource, so no grid filter, sort or grouping is applied, unlike the
            // DevExpress export of the displayed rows.
            GridColumn[] columns = grid?.Columns.Where(c => c.Visible && !string.IsNullOrEmpty(c.FieldName)).ToArray() ?? Array.Empty<GridColumn>();
            using var writer = new StreamWriter(stream, new UTF8Encoding(false), 1024, leaveOpen: true);
            writer.WriteLine(string.Join(separator, columns.Select(c => Quote((c.Header ?? c.FieldName)?.ToString(), separator))));
            if (grid?.ItemsSource is IEnumerable rows)
            {
                foreach (object row in rows)
                {
                    PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(row);
                    writer.WriteLine(string.Join(separator, columns.Select(c =>
                    {
                        var cell = new CustomizeCellEventArgsExtended { Column = new Printing.ColumnWrapper(c), Value = properties[c.FieldName]?.GetValue(row) };
                        customizeCell?.Invoke(cell);
                        string text = cell.Value is IFormattable f && !string.IsNullOrEmpty(cell.Formatting.FormatString)
                            ? f.ToString(cell.Formatting.FormatString, null)
                            : Convert.ToString(cell.Value);
                        return Quote(text, separator);
                    })));
                }
            }
        }

        private static string Quote(string text, string separator)
        {
            text ??= string.Empty;
            if (text.Contains(separator) || text.Contains('"') || text.Contains('\n'))
                return "\"" + text.Replace("\"", "\"\"") + "\"";
            return text;
        }

        private static void ToFile(string path, Action<Stream> export)
        {
            using FileStream stream = File.Create(path);
            export(stream);
        }

        private static Exception NotWritten(string format) => new NotSupportedException($"The DevExpress stand-in does not write {format} files.");

        public void ExportToCsv(Stream stream, CsvExportOptions options = null)
        {
            // Of the options, only Separator and the CsvExportOptionsEx cell callback are read.
            // Output is always UTF-8 without a byte order mark, whatever encoding the options
            // name.
            WriteDelimited(stream, options?.Separator ?? ",", (options as CsvExportOptionsEx) is { } ex ? ex.OnCustomizeCell : null);
        }

        public void ExportToCsv(string filePath, CsvExportOptions options = null) => ToFile(filePath, s => ExportToCsv(s, options));

        public void ExportToText(Stream stream, TextExportOptions options = null) => WriteDelimited(stream, options?.Separator ?? "\t", null);

        public void ExportToText(string filePath, TextExportOptions options = null) => ToFile(filePath, s => ExportToText(s, options));

        /// <summary>
        /// Every non-delimited format throws NotSupportedException in this stub, where DevExpress
        /// writes the file.
        /// </summary>
        public void ExportToXls(Stream stream, XlsExportOptionsEx options = null) => throw NotWritten("XLS");

        public void ExportToXls(string filePath, XlsExportOptionsEx options = null) => throw NotWritten("XLS");

        public void ExportToXlsx(Stream stream, XlsxExportOptionsEx options = null) => throw NotWritten("XLSX");

        public void ExportToXlsx(string filePath, XlsxExportOptionsEx options = null) => throw NotWritten("XLSX");

        public void ExportToPdf(Stream stream, PdfExportOptions options = null) => throw NotWritten("PDF");

        public void ExportToPdf(string filePath, PdfExportOptions options = null) => throw NotWritten("PDF");

        public void ExportToHtml(Stream stream, HtmlExportOptions options = null) => throw NotWritten("HTML");

        public void ExportToHtml(string filePath, HtmlExportOptions options = null) => throw NotWritten("HTML");

        public void ExportToMht(Stream stream, MhtExportOptions options = null) => throw NotWritten("MHT");

        public void ExportToRtf(Stream stream) => throw NotWritten("RTF");

        public void ExportToImage(Stream stream, ImageExportOptions options = null) => throw NotWritten("image");

        public void ExportToXps(Stream stream, XpsExportOptions options = null) => throw NotWritten("XPS");
    }
}

namespace DevExpress.Xpf.Grid.Printing
{
    public class ColumnWrapper
    {
        public ColumnWrapper(ColumnBase column)
        {
            Column = column;
        }

        public ColumnBase Column { get; }
    }
}
