/*
 * Writes the rows of the attached grid table view to a caller's stream or to a new file in a
 * chosen format. Both interface methods go through one switch, which picks the view's export call
 * and its option object for that format.
 */
using System;
using System.IO;
using DevExpress.Xpf.Grid;
using DevExpress.Mvvm.UI;
using DevExpress.XtraPrinting;

namespace BRARIVIA.Docking.Behaviors
{
    public class TableViewExportService : ServiceBaseGeneric<TableView>, ITableViewExportService
    {
        /// <summary>
        /// The stream belongs to the caller and is not disposed by this method.
        /// </summary>
        private void Export(Stream stream, ExportFormat format)
        {
            switch (format)
            {
                case ExportFormat.Pdf:
                    AssociatedObject.ExportToPdf(stream, new PdfExportOptions());
                    break;
                case ExportFormat.Htm:
                    AssociatedObject.ExportToHtml(stream, new HtmlExportOptions());
                    break;
                case ExportFormat.Mht:
                    AssociatedObject.ExportToMht(stream, new MhtExportOptions());
                    break;
                case ExportFormat.Rtf:
                    AssociatedObject.ExportToRtf(stream);
                    break;
                // Xls, Xlsx, Csv and Txt set TextExportMode.Text, so cells are exported as their
                // text rather than as typed values.
                case ExportFormat.Xls:
                    AssociatedObject.ExportToXls(stream, new XlsExportOptionsEx()
                    {
                        TextExportMode = TextExportMode.Text
                    });
                    break;
                case ExportFormat.Xlsx:
                    AssociatedObject.ExportToXlsx(stream, new XlsxExportOptionsEx()
                    {
                        TextExportMode = TextExportMode.Text
                    });
                    break;
                case ExportFormat.Csv:
                    AssociatedObject.ExportToCsv(stream, new CsvExportOptionsEx()
                    {
                        TextExportMode = TextExportMode.Text
                    });
                    break;
                case ExportFormat.Txt:
                    AssociatedObject.ExportToText(stream, new TextExportOptions()
                    {
                        TextExportMode = TextExportMode.Text
                    });
                    break;
                case ExportFormat.Image:
                    AssociatedObject.ExportToImage(stream, new ImageExportOptions());
                    break;
                case ExportFormat.Xps:
                    AssociatedObject.ExportToXps(stream, new XpsExportOptions());
                    break;
                // Docx and Prnx are valid format values with no table-view export here, so they
                // raise NotSupportedException; only values outside the enum reach the
                // ArgumentOutOfRangeException below.
                case ExportFormat.Docx:
                case ExportFormat.Prnx:
                    throw new NotSupportedException();
                default:
                    throw new ArgumentOutOfRangeException(nameof(format), format, null);
            }
        }

        void ITableViewExportService.ExportToStream(Stream stream, ExportFormat format)
        {
            Export(stream, format);
        }

        void ITableViewExportService.ExportToFile(string path, ExportFormat format)
        {
            // File.Create creates or truncates the file before exporting, and the using
            // declaration closes it when the method exits, so a failed export still leaves an
            // empty or partly written file at the path.
            using var stream = File.Create(path);
            Export(stream, format);
        }
    }
}
