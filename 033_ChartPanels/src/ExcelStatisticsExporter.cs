/*
 * Writes trading statistics to a spreadsheet stream through the DevExpress Spreadsheet API.
 * ExportStatistics creates a workbook, registers named styles, then fills three worksheets: a
 * parameter table with total, long and short columns, a journal of closed trades, and a list of
 * executions. Each table writer puts a header row at its start row and one row per input item
 * below it, and styles every cell through the shared SetCellValue helper. The output format is
 * chosen from the file name argument, either Xls or OpenXml.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Statistics;
using DevExpress.Spreadsheet;
using BRARIVIA.Localization;

internal sealed class ExcelStatisticsExporter : IStatisticsExporter
{
    readonly IProductInfo _context;

    public ExcelStatisticsExporter(IProductInfo context)
    {
        ArgumentNullException.ThrowIfNull(context);
        _context = context;
    }

    /// <summary>
    /// Looks up the Normal_Header and Normal_Cells styles by name, so InitTableHeaderStyles and
    /// InitTableCellsStyles must run on the workbook first. It returns the index of the last row
    /// written: with startRow 0 and three groups it returns 3, and with no groups it returns
    /// startRow, which holds only the header.
    /// </summary>
    private int ExportAssemblyStatistics(IEnumerable<IStatisticsParameterGroup> parameterGroups, int startRow,
        Worksheet worksheet)
    {
        var headerStyle = worksheet.Workbook.Styles["Normal_Header"];
        var cellsStyle = worksheet.Workbook.Styles["Normal_Cells"];
        var row = startRow;

        #region Header

        SetCellValue(worksheet, row, 0, Strings.StatisticsParameter, headerStyle);
        SetCellValue(worksheet, row, 1, Strings.StatisticsTotal, headerStyle);
        SetCellValue(worksheet, row, 2, Strings.StatisticsLong, headerStyle);
        SetCellValue(worksheet, row, 3, Strings.StatisticsShort, headerStyle);

        #endregion

        foreach (var parameterGroup in parameterGroups)
        {
            row++;
            SetCellValue(worksheet, row, 0, parameterGroup.Name, cellsStyle);
            SetCellValue(worksheet, row, 1, parameterGroup.Total, cellsStyle);
            SetCellValue(worksheet, row, 2, parameterGroup.Long, cellsStyle);
            SetCellValue(worksheet, row, 3, parameterGroup.Short, cellsStyle);
        }

        return row;
    }

    /// <summary>
    /// Same layout as the statistics table, but with twelve columns per trade; the returned index
    /// is the last data row, or startRow when the sequence is empty.
    /// </summary>
    private int ExportAssemblyHistoryMyTrades(IEnumerable<HistoryMyTrade> historyMyTrades, int startRow,
        Worksheet worksheet)
    {
        HistoryMyTrade historyMyTrade;
        int row;
        var headerStyle = worksheet.Workbook.Styles["Normal_Header"];
        var cellsStyle = worksheet.Workbook.Styles["Normal_Cells"];
        row = startRow;

        #region Header

        SetCellValue(worksheet, row, 0, Strings.Account, headerStyle);
        SetCellValue(worksheet, row, 1, Strings.Instrument, headerStyle);
        SetCellValue(worksheet, row, 2, Strings.OpenTime, headerStyle);
        SetCellValue(worksheet, row, 3, Strings.OpenPrice, headerStyle);
        SetCellValue(worksheet, row, 4, Strings.OpenVolume, headerStyle);
        SetCellValue(worksheet, row, 5, Strings.CloseTime, headerStyle);
        SetCellValue(worksheet, row, 6, Strings.ClosePrice, headerStyle);
        SetCellValue(worksheet, row, 7, Strings.CloseVolume, headerStyle);
        SetCellValue(worksheet, row, 8, Strings.PricePnL, headerStyle);
        SetCellValue(worksheet, row, 9, Strings.TicksPnL, headerStyle);
        SetCellValue(worksheet, row, 10, Strings.PnL, headerStyle);
        SetCellValue(worksheet, row, 11, Strings.CommentColumn, headerStyle);

        #endregion

        foreach (var myTrade in historyMyTrades)
        {
            historyMyTrade = myTrade;
            row++;
            SetCellValue(worksheet, row, 0, historyMyTrade.AccountID, cellsStyle);
            SetCellValue(worksheet, row, 1, historyMyTrade.SecurityId, cellsStyle);
            SetCellValue(worksheet, row, 2, historyMyTrade.OpenTime, cellsStyle);
            SetCellValue(worksheet, row, 3, historyMyTrade.OpenPrice, cellsStyle);
            SetCellValue(worksheet, row, 4, historyMyTrade.OpenVolume, cellsStyle);
            SetCellValue(worksheet, row, 5, historyMyTrade.CloseTime, cellsStyle);
            SetCellValue(worksheet, row, 6, historyMyTrade.ClosePrice, cellsStyle);
            SetCellValue(worksheet, row, 7, historyMyTrade.CloseVolume, cellsStyle);
            SetCellValue(worksheet, row, 8, historyMyTrade.PricePnL, cellsStyle);
            SetCellValue(worksheet, row, 9, historyMyTrade.TicksPnL, cellsStyle);
            SetCellValue(worksheet, row, 10, historyMyTrade.PnL, cellsStyle);
            // A null comment is written as an empty string rather than passed to SetValue as null.
            SetCellValue(worksheet, row, 11, historyMyTrade.Comment ?? string.Empty, cellsStyle);
        }

        return row;
    }

    /// <summary>
    /// Nine columns per execution, with the header at startRow and data rows directly below it.
    /// </summary>
    private int ExportAssemblyMyTrades(IEnumerable<MyTrade> myTrades, int startRow, Worksheet worksheet)
    {
        MyTrade myTrade;
        int row;
        var headerStyle = worksheet.Workbook.Styles["Normal_Header"];
        var cellsStyle = worksheet.Workbook.Styles["Normal_Cells"];
        row = startRow;

        #region Header

        SetCellValue(worksheet, row, 0, Strings.Account, headerStyle);
        SetCellValue(worksheet, row, 1, Strings.Instrument, headerStyle);
        SetCellValue(worksheet, row, 2, Strings.Time, headerStyle);
        SetCellValue(worksheet, row, 3, Strings.ExchangeID, headerStyle);
        SetCellValue(worksheet, row, 4, Strings.Direction, headerStyle);
        SetCellValue(worksheet, row, 5, Strings.Price, headerStyle);
        SetCellValue(worksheet, row, 6, Strings.Volume, headerStyle);
        SetCellValue(worksheet, row, 7, Strings.Route, headerStyle);
        SetCellValue(worksheet, row, 8, Strings.CommissionColumn, headerStyle);

        #endregion

        foreach (var trade in myTrades)
        {
            myTrade = trade;
            row++;
            SetCellValue(worksheet, row, 0, myTrade.AccountID, cellsStyle);
            SetCellValue(worksheet, row, 1, myTrade.SecurityId, cellsStyle);
            SetCellValue(worksheet, row, 2, myTrade.Time, cellsStyle);
            SetCellValue(worksheet, row, 3, myTrade.Id, cellsStyle);
            // The direction is written as the text of its enum value, not as a number.
            SetCellValue(worksheet, row, 4, myTrade.OrderDirection.ToString(), cellsStyle);
            SetCellValue(worksheet, row, 5, myTrade.Price, cellsStyle);
            SetCellValue(worksheet, row, 6, myTrade.Volume, cellsStyle);
            SetCellValue(worksheet, row, 7, myTrade.Route, cellsStyle);
            SetCellValue(worksheet, row, 8, myTrade.Commission, cellsStyle);
        }

        return row;
    }

    /// <summary>
    /// Applies the style before the value. The column width becomes the larger of its current width
    /// and its width in characters plus 20, so writing more cells to a column never narrows it.
    /// </summary>
    private Cell SetCellValue(Worksheet worksheet, int rowIndex, int columnIndex, object value, Style style)
    {
        var cell = worksheet[rowIndex, columnIndex];
        cell.Style = style;
        cell.SetValue(value);
        cell.ColumnWidth = Math.Max(cell.ColumnWidthInCharacters + 20, cell.ColumnWidth);
        return cell;
    }

    /// <summary>
    /// Values whose static type is DateTime take this overload and get a 12-hour day/month/year
    /// format with an AM/PM marker.
    /// </summary>
    private Cell SetCellValue(Worksheet worksheet, int rowIndex, int columnIndex, DateTime value, Style style)
    {
        var cell = SetCellValue(worksheet, rowIndex, columnIndex, (object)value, style);
        cell.NumberFormat = "dd/MM/yyyy hh:mm AM/PM";
        return cell;
    }

    private void InitExcelStyles(IWorkbook workbook)
    {
        var headerStyle = workbook.Styles.Add("Title_Header");
        headerStyle.Font.Bold = true;
        headerStyle.Font.Size = 14;
        headerStyle.Font.Color = Color.Black;
    }

    private void InitTableHeaderStyles(IWorkbook workbook)
    {
        var headerStyle = workbook.Styles.Add("Normal_Header");
        headerStyle.Font.FontStyle = SpreadsheetFontStyle.Bold;
        headerStyle.Font.Size = 11;
        headerStyle.Font.Color = Color.Black;
        headerStyle.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
        headerStyle.Fill.BackgroundColor = Color.FromArgb(0xC9CACA);
        headerStyle.Fill.FillType = FillType.Pattern;
        headerStyle.Fill.PatternType = PatternType.Solid;
    }

    private void InitTableCellsStyles(IWorkbook workbook)
    {
        var cellStyle = workbook.Styles.Add("Normal_Cells");
        cellStyle.Font.Size = 10;
        cellStyle.Font.Color = Color.Black;
        cellStyle.Borders.SetAllBorders(Color.FromArgb(0xC9CACA), BorderLineStyle.Medium);
    }

    /// <summary>
    /// Lower-cases the argument and removes every dot, then compares the result with "xls". For
    /// example, ".XLS" becomes "xls" and gives Xls, while "report.xls" becomes "reportxls" and
    /// gives OpenXml, as does any other input.
    /// </summary>
    private DocumentFormat GetDocumentFormatByFileName(string fileName)
    {
        fileName = fileName.ToLower()
            .Replace(".", string.Empty);
        if (fileName == "xls")
            return DocumentFormat.Xls;
        return DocumentFormat.OpenXml;
    }

    string IStatisticsExporter.GetExportFileName()
    {
        return Strings.StatisticsFileFilter;
    }

    /// <summary>
    /// The three named styles are created before any table is written, because the writers look
    /// them up by name.
    /// </summary>
    void IStatisticsExporter.ExportStatistics(ITradingStatistics info, Stream stream, string fileName)
    {
        var workbook = new Workbook();
        workbook.DocumentProperties.Author = _context.ProgramName;
        workbook.DocumentProperties.Created = DateTime.Now;
        workbook.DocumentProperties.LastModifiedBy = _context.ProgramName;
        InitExcelStyles(workbook);
        InitTableHeaderStyles(workbook);
        InitTableCellsStyles(workbook);
        var format = GetDocumentFormatByFileName(fileName);
        // Each table starts at row 0 of its own new sheet, and Worksheets.Add appends after the
        // sheet the new workbook already contains.
        ExportAssemblyStatistics(info.Statistics, 0, workbook.Worksheets.Add(Strings.Statistics));
        ExportAssemblyHistoryMyTrades(info.HistoryMyTrades, 0, workbook.Worksheets.Add(Strings.Journal));
        ExportAssemblyMyTrades(info.MyTrades, 0, workbook.Worksheets.Add(Strings.Executions));
        // Removes that initial sheet, which shifts Statistics to index 0 so it becomes the active
        // sheet when the file is opened.
        workbook.Worksheets.RemoveAt(0);
        workbook.Worksheets.ActiveWorksheet = workbook.Worksheets[0];
        workbook.Options.Export.Csv.Encoding = Encoding.UTF8;
        workbook.SaveDocument(stream, format);
    }
}
