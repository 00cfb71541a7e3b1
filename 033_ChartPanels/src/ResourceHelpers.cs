/*
 * Extension helpers for the chart panels: reflection over public and browsable properties, grid
 * update scopes, contract selection, panel settings queries, column ordering, settings subgroups,
 * and loading images from resource URIs into WPF image sources. The grid update scopes all end in
 * the nested DisposableScope, which runs a begin action on construction and an end action on
 * Dispose, so BeginDataUpdate and EndDataUpdate pair up through a using block. The column helpers
 * rebuild a collection in place from a lookup taken before it is cleared. LoadEmbeddedImage parses
 * the URI with the shared regex, loads the assembly through CreateAssembly, then reads the
 * manifest stream, and failures along the way give null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using OBVENO.DataFeedsCore;
using CommonServiceLocator;
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using BRARIVIA.Core.Models;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Settings;
using Utils.Xaml.ExtendedListView;
using Utils.Xaml.Win32;
using NativeMethods = Utils.Xaml.Win32.NativeMethods;

internal static partial class ResourceHelpers
{
    /// <summary>
    /// The assembly and resource parts are split at the first '/'. The lazy first group stops
    /// there, so the resource part keeps any folder segments.
    /// </summary>
    private static readonly Regex _resourceNameRegex = new Regex(@"resource://(?<assemblyFullName>.+?)/(?<resourceName>.+)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>
    /// Looks up a public instance property on the runtime type. A null source or an unknown name
    /// yields null; otherwise the result is that of GetDisplayName.
    /// </summary>
    public static string? GetPropertyDisplayName(this object? source, string propertyName) => source?.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance)?.GetDisplayName();
    
    public static string? GetPropertyCategory(this object? source, string propertyName) => source?.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance)?.GetCategory();

    public static IDisposable CreateActionScope(this object source, Action beginDataUpdateAction, Action endDataUpdateAction)
    {
        // Both actions are required, and a null one throws before anything runs.
        if (beginDataUpdateAction is null) { throw new ArgumentNullException(nameof(beginDataUpdateAction)); }
        if (endDataUpdateAction is null) { throw new ArgumentNullException(nameof(endDataUpdateAction)); }

        return new DisposableScope(beginDataUpdateAction, endDataUpdateAction);
    }

    public static IDisposable CreateDataUpdateScope(this object source, Func<GridControl> gridControlDelegate)
    {
        if (gridControlDelegate is null) { throw new ArgumentNullException(nameof(gridControlDelegate)); }

        // The delegate is invoked again at the end, so the end call targets whatever GridControl
        // returns at that moment. A null grid at either point makes that call do nothing.
        return CreateActionScope(source, () => gridControlDelegate()?.BeginDataUpdate(), () => gridControlDelegate()?.EndDataUpdate());
    }
    
    public static IDisposable CreateGridUpdateScope(this IGridHost gridHost, bool retrieveGridControl)
    {
        if (gridHost is null) { throw new ArgumentNullException(nameof(gridHost)); }

        // With retrieveGridControl false, an empty scope is returned and the grid is never read.
        return !retrieveGridControl ? new DisposableScope() : CreateDataUpdateScope(gridHost, () => gridHost.GridControl);
    }

    /// <summary>
    /// Display <see cref="Contract"/> selection dialog.
    /// </summary>
    /// <param name="contractHolder">Target view model.</param>
    public static bool SelectContract(this IContractHolder contractHolder)
    {
        if (contractHolder is null) { throw new ArgumentNullException(nameof(contractHolder)); }
        // The holder must also implement ISupportServices, or the cast throws
        // InvalidCastException. The dialog service is resolved by key from its container.
        var result = ((ISupportServices)contractHolder).ServiceContainer.GetService<IDialogServiceEx>(EmbeddedStringLoader.Lookup(1805349171))
                                       .SelectContracts(
                                                        contractHolder,
                                                        null,
                                                        null
                                                       );
        if (!result.IsOk) { return false; }
        // Only the first selected contract is kept, and it is assigned before being applied to the
        // panel.
        contractHolder.Contract = result.Result.First();
        PanelContractExtensions.ApplyContract(contractHolder, contractHolder.Contract);
        return true;
    }

    public static bool HasPanelSettings<TViewModel>(this IEnumerable<PanelSettings> panels)
    {
        // If no config resolves for the view model type, key is null, and only visible settings
        // with a null PanelInfoKey match.
        var key = panels.Resolve<PanelConfig>(typeof(TViewModel))?.Key;
        return panels.Any(p => p.IsVisible && p.PanelInfoKey == key);
    }

    public static int CountSettingsOfType<TSettings>(this IEnumerable<PanelSettings> panels, Func<PanelSettings, bool>? filter)
    {
        // A null filter counts all settings.
        if (filter is not null) { panels = panels.Where(filter); }
        // Counts parameters whose runtime type is TSettings; OfType skips null parameters.
        return panels.Select(s => s.Parameter).OfType<TSettings>().Count();
    }

    public static ImageSource ToImageSource(this Bitmap bitmap)
    {
        // GetHbitmap creates a GDI handle. The finally deletes it whether or not the conversion
        // succeeds, so no handle is left behind per call.
        var hBitmap = bitmap.GetHbitmap();

        try
        {
            ImageSource? imageSource = Imaging.CreateBitmapSourceFromHBitmap(
                                                                             hBitmap,
                                                                             IntPtr.Zero,
                                                                             Int32Rect.Empty,
                                                                             BitmapSizeOptions.FromEmptyOptions()
                                                                            );
            return imageSource;
        }
        finally { NativeMethods.DeleteObject(hBitmap); }
    }

    public static TService? GetServiceByName<TService>(this ISupportServices owner, string key) where TService : class =>
        owner.ServiceContainer.GetService<TService>(key);

    public static void ApplyColumnSettings<TColumn, TSettings>(this ICollection<TColumn> columns, IEnumerable<TSettings> settings) where TColumn : GridColumnBase where TSettings : ListViewColumnSettings
    {
        // ToDictionary throws on duplicate column ids.
        var lookup  = columns.ToDictionary(c => c.Id, c => c);
        void AddNewColumn() { foreach (var c in lookup.Values) { columns.Add(c); } }
        columns.Clear();
        // Example: for columns A, B and C with settings C (order 0) and A (order 1), the result is
        // C, A, then B appended unchanged by AddNewColumn. Settings whose id has no column are
        // skipped.
        foreach (var s in settings.OrderBy(s => s.Order))
        {
            if (!lookup.TryGetValue(s.Id, out var column)) { continue; }
            column.ApplySettings(s);
            columns.Add(column);
            // Removing the id leaves only unmatched columns for AddNewColumn; a repeated setting
            // id then misses the lookup and is skipped.
            lookup.Remove(s.Id);
        }
        AddNewColumn();
    }

    public static void ReorderColumns<TColumn>(this ICollection<TColumn> target, IEnumerable<TColumn> columns) where TColumn : GridColumnBase
    {
        // The lookup is taken before Clear so that existing column instances can be reused.
        var lookup = target.ToDictionary(c => c.Id, c => c);
        
        columns = columns.OrderBy(c => c.VisibleIndex);
        target.Clear();
        foreach (var c in columns)
        {
            var settings = c.CreateSettings();
            // A target column with the same id takes the source column's settings; otherwise the
            // source column is cloned. Target columns absent from the source are dropped.
            if (lookup.TryGetValue(c.Id, out var column))
            {
                column.ApplySettings(settings);
            }
            else
            {
                column = (TColumn)c.Clone();
            }

            target.Add(column);
        }
    }

    public static SettingsGroup GetSettingsSubGroup(this SettingsGroup group, PathProvider? pathProvider)
    {
        if (group is null) { throw new ArgumentNullException(nameof(group)); }
        // Falls back to the service locator when no provider is passed.
        pathProvider ??= ServiceLocator.Current.GetInstance<PathProvider>();
        var name = PlatformPathExtensions.GetLastPlatformPath(pathProvider, false);
        return group.GetSubGroup(name);
    }

    public static Dictionary<string, TValue> ToPropertyDictionary<TValue>(this object? source)
    {
        // A null source gives an empty dictionary.
        if (source == null) { return new Dictionary<string, TValue>(); }
        // Keeps only writable, browsable properties whose type is exactly TValue; a property of a
        // derived type is left out. Keys are property names, matching what ApplyPropertyDictionary
        // reads.
        return TypeDescriptor.GetProperties(source).OfType<PropertyDescriptor>()
                             .Where(p => !p.IsReadOnly && p.PropertyType == typeof(TValue) && p.IsBrowsable)
                             .ToDictionary(p => p.Name, p => (TValue)p.GetValue(source)!);
    }
    
    public static void ApplyPropertyDictionary<TValue>(this object target, Dictionary<string, TValue> dictionary)
    {
        PropertyDescriptor? propertyInfo = null;
        foreach (var property in TypeDescriptor.GetProperties(target).OfType<PropertyDescriptor>().Where(p => !p.IsReadOnly && p.PropertyType == typeof(TValue) && p.IsBrowsable))
        {
            propertyInfo = property;
            // Properties missing from the dictionary keep their current value, and dictionary keys
            // with no matching property are ignored.
            if (!dictionary.TryGetValue(propertyInfo.Name, out var value)) { continue; }
            propertyInfo.SetValue(target, value);
        }
    }

    public static string GetLanguageDisplayName(this CultureInfo culture)
    {
        if (culture is null) { throw new ArgumentNullException(nameof(culture)); }
        // Looks up a localized name by two-letter ISO code, for example "de" for a German culture.
        // When the resources have no entry, the culture's native name is used.
        var name = Strings.ResourceManager.GetString(culture.TwoLetterISOLanguageName);
        return name ?? culture.NativeName;
    }

    public static string GetPanelTitle(this IPanelViewModel panel)
    {
        // Matches the runtime type of DataContext in order. Any other value is formatted by
        // interpolation, and null becomes an empty string.
        return panel.DataContext switch
        {
            ChartPanels.ChartPanelViewModel2 => "ClusterSearch",
            SmartDomViewModel                => "ChartTable",
            SmartTapeViewModel               => "CandleClosedFilter",
            BidAskTapeViewModel              => "CandleIsRedFilter",
            AllPricesViewModel               => "AllPrices",
            _                                => $"{panel.DataContext}"
        };
    }

    /// <summary>
    /// Both currencies must be non-blank.
    /// </summary>
    public static bool HasCurrencies(this Security security) => !string.IsNullOrWhiteSpace(security.BaseCurrency) && !string.IsNullOrWhiteSpace(security.QuoteCurrency);

    public static void RefreshCommands(this object? source, IDelegateCommand?[] commands)
    {
        // Null entries in the array are skipped.
        foreach (var command in commands) { command?.RaiseCanExecuteChanged(); }
    }
    
    public static ImageSource? LoadEmbeddedImage(this Uri uri)
    {
        if (uri == null) return null;

        var match = _resourceNameRegex.Match(uri.OriginalString);
        if (!match.Success) return null;

        var assemblyName = match.Groups["assemblyFullName"].Value;

        if (!CreateAssembly(assemblyName, out var assembly)) { return null; }

        var resourceName = match.Groups["resourceName"].Value;

        if (string.IsNullOrWhiteSpace(resourceName)) { return null; }

        // Continuing the example, Images/icon.png becomes Images.icon.png.
        resourceName = resourceName.Replace('/', '.');

        AssemblyName name = assembly.GetName();
        // The manifest resource name is built from the assembly's simple name, ".g.resources" and
        // the path with '/' turned into '.', each part separated by '.'. When no resource matches,
        // the stream is null and the method returns null instead of throwing.
        using var stream = assembly.GetManifestResourceStream(name.Name + ".g.resources." + resourceName);
        try
        {
            if (stream is null) { return default; }
        var result = new BitmapImage();
        result.BeginInit();
        // OnLoad reads the whole stream during EndInit, so the image stays usable after the using
        // statement disposes the stream.
        result.CacheOption = BitmapCacheOption.OnLoad;
        result.StreamSource = stream;
        result.EndInit();
        return result;
        }
        catch (Exception ex)
        {
            // Decoding errors are logged and give a null result.
            LoggerHelper.LogWarn("SettingsCenter" + "Error loading resource assembly",
                $"Adding resource {resourceName} via assembly {assemblyName} did not produce an image in the embedded resources file with stream length {0}", ex);
            return null;
        }
    }

    private static bool CreateAssembly(string assemblyFullName, out Assembly assembly)
    {
        // The out parameter is set before any return, so callers must check the result before
        // using the assembly.
        assembly = null!;
        if (string.IsNullOrWhiteSpace(assemblyFullName)) return false;
        try
        {
            // Assembly.Load takes a display name, either simple or full. Load failures are logged
            // and reported as false.
            assembly = Assembly.Load(assemblyFullName);
            return true;
        }
        catch (Exception ex)
        {
            LoggerHelper.LogWarn($"SettingsCenter {nameof(CreateAssembly)}", $"while loading {assemblyFullName} encountered {ex} with stack count: {0}");
        }

        return false;
    }

    private sealed partial class DisposableScope : IDisposable
    {
        private readonly Action? _endAction;

        /// <summary>
        /// The begin action runs as soon as the scope is constructed. The end action runs on
        /// Dispose, so callers wrap the update in a using block.
        /// </summary>
        /// <summary>
        /// A scope that does nothing, for a host without a grid to update.
        /// </summary>
        public DisposableScope()
            : this(null, null)
        {
        }

        public DisposableScope(Action? beginAction, Action? endAction)
        {
            _endAction = endAction;
            // If the begin action throws, the constructor fails and no scope exists to run the end
            // action.
            beginAction?.Invoke();
        }

        /// <summary>
        /// Explicit implementation, so Dispose is reached through IDisposable as a using block
        /// does. Each call runs the end action again.
        /// </summary>
        void IDisposable.Dispose() => _endAction?.Invoke();
    }
}
