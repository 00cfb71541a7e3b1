/*
 * Extends the base workspace provider with layout checks, a first-save notification and a one-time
 * copy of workspace files. CheckWorkspace parses the stored layout string, or uses an empty
 * document, and merges the panel-weight, sized-chart and missing-layout checks into one flags
 * value. OnSaved runs the base save first, then classifies the saved panels' contracts and, unless
 * the platform settings record an earlier save, waits up to 60 seconds for each matching
 * IAmplitudeService call. GetList and GetNames both run Migrate first, which fills an empty
 * workspaces folder from two named root folders before the base listing reads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.DXSerialization;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Platform.Providers.Interfaces;
using BRARIVIA.Platform.Settings;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.SystemStatistics.Amplitude;
using Utils.Common;

internal sealed class DockingWorkspaceProvider : WorkspaceProvider
{
    private readonly PathProvider pathProvider;
    private readonly IXtraDocumentParser documentParser;

    /// <summary>
    /// The parser goes to the base class and is also kept here for CheckWorkspace and the
    /// sized-chart check; only the path provider is null-checked in this class.
    /// </summary>
    public DockingWorkspaceProvider(PathProvider appDataPathInfoProvider, Utils.Common.Settings.SettingsGroup settingsGroup, IXtraDocumentParser parser, byte[] defaultLayout) : base(settingsGroup, parser, defaultLayout)
    {
        if (appDataPathInfoProvider == null)
        {
            throw new ArgumentNullException(nameof(appDataPathInfoProvider));
        }

        pathProvider = appDataPathInfoProvider;
        documentParser = parser;
    }

    /// <summary>
    /// Reports true when the panels pass either check, and CheckWorkspace then flags
    /// MayBeLongLoad.
    /// </summary>
    private bool MayBeLongLoad(WorkspaceSettings workspace, XtraDocument document)
    {
        if (workspace.Panels.HasEnoughWeight())
        {
            return true;
        }

        if (workspace.Panels.HasSizedChartPanel(this.documentParser, document))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A panel counts as missed when it is flagged SkipOnLoad or names a non-blank LayoutId that no
    /// workspace layout has; panels with a blank LayoutId need no layout, and duplicate layout ids
    /// collapse in the hash set.
    /// </summary>
    private bool HasMissedLayouts(WorkspaceSettings workspace)
    {
        var existedLayoutIds = workspace.Layouts.Select(layout => layout.Id).ToHashSet();

        return workspace.Panels.Any(panel => panel.SkipOnLoad || (!panel.LayoutId.IsNullOrWhiteSpace() && !existedLayoutIds.Contains(panel.LayoutId)));
    }

    /// <summary>
    /// Takes each panel parameter that carries a contract id and drops contracts the instruments
    /// provider cannot find. Crypto or CryptoFutures sets calculator, and any other type sets
    /// trading. For example, one Crypto panel plus one panel of another type give (true, true), and
    /// the loop stops once both are set. With no resolvable contracts both stay false.
    /// </summary>
    private (bool calculator, bool trading) GetTemplateKinds(WorkspaceSettings workspace)
    {
        var instrumentProvider = this.Resolve<IInstrumentsProvider>();
        var contracts = workspace.Panels
            .Select(panel => panel.Parameter)
            .OfType<IContractSettings>()
            .Where(contractSettings => contractSettings.ContractIdentifier != null)
            .Select(contractSettings => instrumentProvider.TryGetContractById(contractSettings.ContractIdentifier.Value))
            .Where(contract => contract != null);
        var calculator = false;
        var trading = false;
        
        foreach (var contract in contracts)
        {
            if (!calculator)
            {
                var type = contract.Type;
                calculator = type == InstrumentTypes.Crypto || type == InstrumentTypes.CryptoFutures;
            }

            if (!trading)
            {
                var type = contract.Type;
                trading = type != InstrumentTypes.Crypto && type != InstrumentTypes.CryptoFutures;
            }

            if (calculator && trading)
            {
                break;
            }
        }
        return (calculator, trading);
    }

    public override WorkspaceProblems CheckWorkspace(WorkspaceSettings workspace)
    {
        if (workspace == null)
        {
            throw new ArgumentNullException(nameof(workspace));
        }

        var problems = WorkspaceProblems.None;
        var layoutString = workspace.LayoutString;
        // A blank layout string gives an empty document, so the sized-chart check still runs
        // without parsing anything.
        var document = layoutString.IsNullOrWhiteSpace() ? new XtraDocument() : documentParser.FromString(layoutString);

        if (MayBeLongLoad(workspace, document))
        {
            problems |= WorkspaceProblems.MayBeLongLoad;
        }

        if (HasMissedLayouts(workspace))
        {
            problems |= WorkspaceProblems.MissedLayouts;
        }

        return problems;
    }

    protected override void OnSaved(WorkspaceSettings workspace)
    {
        base.OnSaved(workspace);
        var settings = this.Resolve<PlatformSettings>();
        // Once a save has been recorded, later saves skip the classification and both calls.
        if (settings.AlreadySavedWorkspace)
            return;
        var (calculator, trading) = GetTemplateKinds(workspace);
        var amplitudeService = this.Resolve<IAmplitudeService>();
        if (calculator)
        {
            // Task.WaitAny blocks the saving thread until the call finishes or 60 000 ms pass; a
            // call that times out is not cancelled, and the flag below is still set.
            Task.WaitAny(amplitudeService.CreatedFirstTemplatesCryptoAsync(), Task.Delay(60 * 1000));
        }

        if (trading)
        {
            Task.WaitAny(amplitudeService.CreatedFirstTemplatesTradingAsync(), Task.Delay(60 * 1000));
        }

        // Set only when at least one kind was found, so a save with no resolvable contracts leaves
        // the flag false and a later save tries again.
        settings.AlreadySavedWorkspace = calculator || trading;
    }

    public override IEnumerable<WorkspaceSettings> GetList()
    {
        Migrate();
        return base.GetList();
    }

    public override IEnumerable<string> GetNames()
    {
        Migrate();
        return base.GetNames();
    }

    /// <summary>
    /// Runs on every GetList and GetNames call, but copies only while the workspaces folder,
    /// created here if missing, holds no files; after a copy that adds files, it returns at once.
    /// </summary>
    private void Migrate()
    {
        IAppDataPathProvider<PlatformPaths> appDataPathProvider = this.pathProvider;
        var appDataPath = appDataPathProvider.GetPath(PlatformPaths.Workspaces, true).CreateIfNotExists();
        if (Directory.EnumerateFiles(appDataPath).Any())
        {
            return;
        }

        var oanda = this.pathProvider.GetNamedRootPath($"Oanda/{nameof(PlatformPaths.Workspaces)}");
        var darwinex = this.pathProvider.GetNamedRootPath($"Darwinex/{nameof(PlatformPaths.Workspaces)}");
        // Both sources copy into the same folder with overwrite, so a file name present in both
        // ends up holding the second folder's copy.
        CopyWorkspaces(oanda, appDataPath);
        CopyWorkspaces(darwinex, appDataPath);
    }

    /// <summary>
    /// Copies top-level files only, not subfolders; a missing source folder does nothing.
    /// </summary>
    private void CopyWorkspaces(string sourceDirectory, string targetDirectory)
    {
        if (!Directory.Exists(sourceDirectory))
        {
            return;
        }

        Directory.CreateDirectory(targetDirectory);
        // Copy all files
        foreach (var file in Directory.EnumerateFiles(sourceDirectory))
        {
            var fileName = Path.GetFileName(file);
            var source = file;
            var target = Path.Combine(targetDirectory, fileName);
            File.Copy(source, target, overwrite: true);
        }
    }
}
