// Stand-in for DevExpress.XtraPrinting export options, DevExpress.Export cell customization and DevExpress.Utils.FormatType
// (DevExpress printing/export): the options objects keep what is set on them and raise CustomizeCell for each cell.
using System;

namespace DevExpress.Utils
{
    public enum FormatType
    {
        None,
        Numeric,
        DateTime,
        Custom,
    }
}

namespace DevExpress.Export
{
    using DevExpress.Utils;

    public class XlFormatting
    {
        public FormatType FormatType { get; set; }

        public string FormatString { get; set; }
    }

    public class CustomizeCellEventArgs
    {
        public XlFormatting Formatting { get; } = new XlFormatting();

        public object Value { get; set; }

        public bool Handled { get; set; }
    }

    public class CustomizeCellEventArgsExtended : CustomizeCellEventArgs
    {
        public object Column { get; set; }
    }

    public delegate void CustomizeCellEventHandler(CustomizeCellEventArgs e);
}

namespace DevExpress.XtraPrinting
{
    using DevExpress.Export;

    public enum ExportFormat
    {
        Pdf,
        Htm,
        Mht,
        Rtf,
        Docx,
        Xls,
        Xlsx,
        Csv,
        Txt,
        Image,
        Xps,
        Prnx,
    }

    public enum TextExportMode
    {
        Value,
        Text,
    }

    public abstract class ExportOptionsBase
    {
    }

    public class TextExportOptionsBase : ExportOptionsBase
    {
        public TextExportMode TextExportMode { get; set; } = TextExportMode.Text;

        public string Separator { get; set; } = "\t";
    }

    public class TextExportOptions : TextExportOptionsBase
    {
    }

    public class CsvExportOptions : TextExportOptionsBase
    {
        public CsvExportOptions()
        {
            Separator = ",";
        }
    }

    public class CsvExportOptionsEx : CsvExportOptions
    {
        public event CustomizeCellEventHandler CustomizeCell;

        /// <summary>
        /// Nothing here raises CustomizeCell by itself; code in this assembly has to call this
        /// method, whereas in DevExpress the data-aware exporter raises the event for each exported
        /// cell.
        /// </summary>
        internal void OnCustomizeCell(CustomizeCellEventArgs e) => CustomizeCell?.Invoke(e);
    }

    public class XlsExportOptionsBase : ExportOptionsBase
    {
        public TextExportMode TextExportMode { get; set; } = TextExportMode.Value;
    }

    public class XlsExportOptionsEx : XlsExportOptionsBase
    {
        public XlsExportOptionsEx()
        {
        }

        public XlsExportOptionsEx(TextExportMode textExportMode)
        {
            TextExportMode = textExportMode;
        }

        public event CustomizeCellEventHandler CustomizeCell;

        internal void OnCustomizeCell(CustomizeCellEventArgs e) => CustomizeCell?.Invoke(e);
    }

    public class XlsxExportOptionsEx : XlsExportOptionsBase
    {
        public XlsxExportOptionsEx()
        {
        }

        public XlsxExportOptionsEx(TextExportMode textExportMode)
        {
            TextExportMode = textExportMode;
        }

        public event CustomizeCellEventHandler CustomizeCell;

        internal void OnCustomizeCell(CustomizeCellEventArgs e) => CustomizeCell?.Invoke(e);
    }

    /// <summary>
    /// Holds no settings in this stub; DevExpress's PdfExportOptions carries options such as the
    /// page range and compression.
    /// </summary>
    public class PdfExportOptions : ExportOptionsBase
    {
    }

    public class HtmlExportOptions : ExportOptionsBase
    {
    }

    public class MhtExportOptions : ExportOptionsBase
    {
    }

    public class ImageExportOptions : ExportOptionsBase
    {
    }

    public class XpsExportOptions : ExportOptionsBase
    {
    }
}
