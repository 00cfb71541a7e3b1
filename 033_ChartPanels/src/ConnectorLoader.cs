/*
 * Finds connector types by loading every top-level DLL next to the entry assembly and keeps a
 * descriptor for each non-abstract type that implements IConnectorSettings. Reset runs the scan
 * and hands each file to UpdateAssembly on parallel workers, which is why descriptors go into a
 * synchronized list. GetTemplates exposes only descriptors whose Name passes the account feature
 * check, so it yields nothing before the first Reset.
 */
using System.Reflection;
using BRARIVIA.Core;
using BRARIVIA.Core.Server;
using Utils.Common;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;

internal sealed class ConnectorLoader : IRecommendedTemplateSource
{
    private readonly IAccountInfoProvider _accountInfoProvider;
    private readonly Logger _logger;
    /// <summary>
    /// File names, without directory, that UpdateAssembly skips before loading; Contains matches
    /// them exactly and case-sensitively.
    /// </summary>
    private readonly string[] _ignoreFiles = new[]
    {
        "ScottPlot.dll",
        "Newtonsoft.Json.dll",
        "Microsoft.Extensions.DependencyInjection.dll",
        "Autofac.Extensions.DependencyInjection.dll",
        "SampleAudio.WasapiNAudio.dll",
        "DxLib.dll",
        "DevExpress.Xpf.PivotGrid.v20.1.dll",
        "DevExpress.Xpf.Ribbon.v20.1.dll",
        "ndprc64.dll",
        "QuickFix.NET.dll",
        "DevExpress.Xpf.Diagram.v20.1.dll",
        "DevExpress.Xpf.DemoData.v20.1.dll",
        "DevExpress.Xpf.Scheduling.v20.1.dll",
        "QuickFix.NET.dll",
    };
    private readonly SyncList<ConnectorDescriptor> _connectors = new SyncList<ConnectorDescriptor>();

    public ConnectorLoader(IAccountInfoProvider accountInfoProvider, Logger logger)
    {
        _accountInfoProvider = accountInfoProvider ?? throw new ArgumentNullException(nameof(accountInfoProvider));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    /// The feature filter is lazy and is evaluated again each time the result is enumerated.
    /// </summary>
    public IEnumerable<ConnectorDescriptor> GetTemplates() => _connectors.Cache.Where(x => _accountInfoProvider.CheckFeature(x.Name));

    public void Reset()
    {
        Update();
    }

    private void Update()
    {
        LoggerHelper.LogInfo(this, "Searching for connectors...");

        // Files are processed concurrently, so the order in which descriptors are added is not
        // fixed.
        Parallel.ForEach(Directory.GetFiles(Assembly.GetEntryAssembly().GetPath(), "*.dll", SearchOption.TopDirectoryOnly), UpdateAssembly);

        LoggerHelper.LogInfo(this, "Connectors search finished");
    }

    private IEnumerable<Type> GetTypes(string fileName, Assembly assembly)
    {
        IEnumerable<Type> types;
        try
        {
            var assemblyTypes = assembly.GetTypes();
            types = assemblyTypes;
        }
        catch (ReflectionTypeLoadException ex)
        {
            this.LogLoadTypesError(fileName, ex);
            // A partial load reports null entries for the types that failed, and the remaining
            // types are still returned so usable connectors in that assembly are kept.
            types = ex.Types.Where(type => type != null);
        }

        return types;
    }

    private void LogLoadTypesError(string fileName, ReflectionTypeLoadException exception)
    {
        _logger.LogDebug(
            "[{0}] {1}{2}",
            fileName,
            Environment.NewLine,
            exception,
            exception.LoaderExceptions.Select(x => x.ToString()).Join(Environment.NewLine));
    }

    private void UpdateAssembly(string fileName)
    {
        Assembly assembly = null;

        var fileNameOnly = Path.GetFileName(fileName);
        if (_ignoreFiles.Contains(fileNameOnly))
            return;

        LoggerHelper.LogDebug(this, "Search connectors in {0}", fileNameOnly);

        try
        {
            var loadFrom = Assembly.LoadFrom(fileName);
            assembly = loadFrom;

            var types = GetTypes(fileName, assembly);

            foreach (var type in types)
            {
                // The interface itself and abstract classes pass IsAssignableFrom, but IsAbstract
                // drops them and leaves only concrete implementations.
                if (!typeof(IConnectorSettings).IsAssignableFrom(type) || type.IsAbstract)
                    continue;

                _connectors.Add(new ConnectorDescriptor(type));
            }
        }
        catch (ReflectionTypeLoadException ex)
        {
            LogLoadTypesError(fileName, ex);
        }
        catch (BadImageFormatException ex)
        {
            // DLLs that are not managed assemblies make LoadFrom throw BadImageFormatException, so
            // they are logged only at debug level.
            _logger.LogDebug($"Load file error on {fileName}, skipped", ex);
        }
        catch (Exception ex)
        {
            // Any other failure is logged as an error but still skips only this file, so one bad
            // assembly does not stop the scan.
            _logger.LogError($"Load file error on {fileName}, skipped", ex, true);
        }
    }
}
