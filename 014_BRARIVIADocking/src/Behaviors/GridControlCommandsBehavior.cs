/*
 * Adds file export and layout-version handling to a DevExpress grid. Attaching registers a shared
 * command binding for ExportToFile and a start-deserializing handler; detaching removes both. The
 * export handler asks for a file name with a save dialog and maps the chosen filter index to an
 * export call. The static options for xlsx, xls and csv send each cell through OnCustomizeCell,
 * which applies the format type or format string that a column carries in the attached properties
 * declared here.
 */
using DevExpress.Export;
using DevExpress.Utils;
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.Printing;
using DevExpress.XtraPrinting;
using Microsoft.Win32;
using BRARIVIA.Docking.Views;
using BRARIVIA.Localization;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Utils.Common;
using Utils.Common.Logging;

namespace BRARIVIA.Docking.Behaviors
{
    public class GridControlCommandsBehavior : DevExpress.Mvvm.UI.Interactivity.Behavior<GridControl>
    {
        /// <summary>
        /// Options are static and shared by every grid using the behavior; Value mode exports cell
        /// values rather than their display text.
        /// </summary>
        private static readonly XlsxExportOptionsEx XlsxExportOptionsEx = new XlsxExportOptionsEx(DevExpress.XtraPrinting.TextExportMode.Value);
        private static readonly XlsExportOptionsEx XlsExportOptionsEx = new XlsExportOptionsEx(DevExpress.XtraPrinting.TextExportMode.Value);

        private static readonly CsvExportOptionsEx CsvExportOptionsEx = new CsvExportOptionsEx
        {
            TextExportMode = DevExpress.XtraPrinting.TextExportMode.Value,
        };

        private static readonly TextExportOptions TextExportOptions = new TextExportOptions
        {
            TextExportMode = DevExpress.XtraPrinting.TextExportMode.Value,
        };
        private static readonly PdfExportOptions PdfExportOptions = new PdfExportOptions();

        private static readonly HtmlExportOptions HtmlExportOptions = new HtmlExportOptions();

        /// <summary>
        /// Keys match the save dialog's 1-based FilterIndex, from 1 for xlsx to 6 for html, so the
        /// order of formats in Strings.ExportGridFilter must follow this table.
        /// </summary>
        private static readonly IDictionary<int, Action<DataViewBase, string>> ExportMap =
            new Dictionary<int, Action<DataViewBase, string>>()
            {
                {1, (view, file) => view.ExportToXlsx(file, XlsxExportOptionsEx)},
                {2, (view, file) => view.ExportToXls(file, XlsExportOptionsEx)},
                {3, (view, file) => view.ExportToCsv(file, CsvExportOptionsEx)},
                {4, (view, file) => view.ExportToText(file, TextExportOptions)},
                {5, (view, file) => view.ExportToPdf(file, PdfExportOptions)},
                {6, (view, file) => view.ExportToHtml(file, HtmlExportOptions)}
            };

        /// <summary>
        /// One binding instance is shared by all grids; the handler gets the grid from the sender.
        /// </summary>
        private static readonly CommandBinding ExportCommandBinding =
            new CommandBinding(GridControlCommands.ExportToFile, OnExportToFile);

        /// <summary>
        /// Attached to grid columns; when set, it overrides the exported cell's format type.
        /// </summary>
        public static readonly DependencyProperty ExportFormatTypeProperty =
           DependencyProperty.RegisterAttached(
           "ExportFormatType",
           typeof(FormatType?),
           typeof(GridControlCommandsBehavior),
           new PropertyMetadata(null)
           );
        
        /// <summary>
        /// Attached to grid columns; a non-blank value becomes the exported cell's format string.
        /// </summary>
        public static readonly DependencyProperty ExportFormatStringProperty =
            DependencyProperty.RegisterAttached(
            "ExportFormatString",
            typeof(string),
            typeof(GridControlCommandsBehavior),
            new PropertyMetadata(null)
            );

        /// <summary>
        /// Only xlsx, xls and csv get per-column formatting; text, pdf and html exports ignore the
        /// attached properties.
        /// </summary>
        static GridControlCommandsBehavior()
        {
            XlsxExportOptionsEx.CustomizeCell += OnCustomizeCell;
            XlsExportOptionsEx.CustomizeCell += OnCustomizeCell;
            CsvExportOptionsEx.CustomizeCell += OnCustomizeCell;
        }

        public static void SetExportFormatType(DependencyObject element, FormatType? value)
        {
            element.SetValue(ExportFormatTypeProperty, value);
        }

        public static FormatType? GetExportFormatType(DependencyObject element)
        {
            return (FormatType?)element.GetValue(ExportFormatTypeProperty);
        }
        
        public static void SetExportFormatString(DependencyObject element, string value)
        {
            element.SetValue(ExportFormatStringProperty, value);
        }

        public static string GetExportFormatString(DependencyObject element)
        {
            return (string)element.GetValue(ExportFormatStringProperty);
        }

        private static void OnCustomizeCell(CustomizeCellEventArgs e)
        {
            // Cells whose column does not come through a ColumnWrapper, or has no grid column,
            // keep the default formatting.
            var eEx = e as CustomizeCellEventArgsExtended;
            var wrapper = eEx?.Column as ColumnWrapper;
            var column = wrapper?.Column;
            if (column == null) return;
            
            var formatType = GetExportFormatType(column);
            // Type and string are applied independently, and either one marks the event handled so
            // the custom formatting is used.
            if (formatType.HasValue)
            {
                e.Formatting.FormatType = formatType.Value;
                e.Handled = true;
            }
            
            var formatString = GetExportFormatString(column);
            if (formatString != null && !formatString.IsNullOrWhiteSpace())
            {
                e.Formatting.FormatString = formatString;
                e.Handled = true;
            }
        }

        private static void OnExportToFile(object sender, ExecutedRoutedEventArgs e)
        {
            var gridControl = (GridControl) sender;
            // FilterIndex 3 preselects the third filter entry, which ExportMap treats as csv.
            var sfd = new SaveFileDialog
            {
                Title = Strings.ExportTitle,
                DefaultExt = ".xlsx",
                FilterIndex = 3,
                Filter = Strings.ExportGridFilter,
            };

            if (sfd.ShowDialog() != true) return;
            if (ExportMap.TryGetValue(sfd.FilterIndex, out var action))
            {
                action(gridControl.View, sfd.FileName);
            }
            else
            {
                // An index outside the table still exports, as csv with default options, so the
                // custom cell formatting is not applied.
                gridControl.View.ExportToCsv(sfd.FileName);
            }
        }

        private void AssociatedObjectOnStartDeserializing(object sender, StartDeserializingEventArgs e)
        {
            // A layout saved without a version is left to the default handling.
            if (e.Args.PreviousVersion == null) return;
            var grid = (GridControl) e.Source;
            var version = DXSerializer.GetLayoutVersion(grid);

            // Example: a saved version of 1 against a current version of 2 passes this check. The
            // layout is then allowed, the event is marked handled, and the upgrade is logged with
            // the grid's name. Equal versions return here unchanged.
            if (e.Args.PreviousVersion == version) return;
            e.Args.Allow = true;
            e.Handled = true;

            this.LogInfo(Strings.GridLayoutVersionUpgradeInfo, grid.Name);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.CommandBindings.AddRange(
                new CommandBinding[] {ExportCommandBinding}
            );
            DXSerializer.AddStartDeserializingHandler(AssociatedObject, AssociatedObjectOnStartDeserializing);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            DXSerializer.RemoveStartDeserializingHandler(AssociatedObject, AssociatedObjectOnStartDeserializing);
            AssociatedObject.CommandBindings.Remove(ExportCommandBinding);
        }
    }
}
