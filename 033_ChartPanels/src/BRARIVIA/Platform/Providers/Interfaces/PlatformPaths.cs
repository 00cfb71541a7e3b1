/*
 * Names the platform's folder locations as enum members, each tagged with a ColumnAttribute
 * carrying a separate string name. Code that reads the attribute gets that string rather than the
 * member name; for example, RootSettings yields "RootSettingsFolder". The members have no explicit
 * values, so they are numbered from 0 upward in declaration order: RootSettings is 0 and Cache is
 * 1.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace BRARIVIA.Platform.Providers.Interfaces
{
    /// <summary>
    /// Adding a member anywhere but the end shifts the number of every member after it, so an
    /// integer stored earlier would then map to a different folder.
    /// </summary>
    public enum PlatformPaths
    {
        [Column("RootSettingsFolder")]
        RootSettings,
        [Column("CacheFolder")]
        Cache,
        [Column("PluginsFolder")]
        Plugins,
        [Column("StrategiesFolder")]
        Strategies,
        [Column("SoundsFolder")]
        Sounds,
        [Column("WorkspacesFolder")]
        Workspaces,
        [Column("LocalWorkspacesFolder")]
        LocalWorkspaces,
        [Column("IndicatorsFolder")]
        Indicators,
        [Column("SmartDOMLocalTemplatesFolder")]
        SmartDOMLocalTemplates,
        [Column("LogsFolder")]
        Logs,
        /// <summary>
        /// This is the one column string without the "Folder" suffix that every other member's
        /// string has.
        /// </summary>
        [Column("HotKeys")]
        HotKeys,
        [Column("ChartLocalTemplatesFolder")]
        ChartLocalTemplates,
        [Column("ChartLocalSnapshotsFolder")]
        ChartLocalSnapshots,
        [Column("ConnectorsDataFolder")]
        ConnectorsData,
        [Column("GridsFolder")]
        Grids,
        [Column("LocalDatabaseFolder")]
        LocalDatabase,
        [Column("LocalDatabaseBackupsFolder")]
        LocalDatabaseBackups,
        [Column("LocalDatabaseErrorsFolder")]
        LocalDatabaseErrors,
        [Column("PositionsLocalTemplatesFolder")]
        PositionsLocalTemplates,
        [Column("SmartTapeLocalTemplatesFolder")]
        SmartTapeLocalTemplates,
        /// <summary>
        /// Account and Accounts are separate members with separate column strings, "AccountFolder"
        /// and "AccountsFolder".
        /// </summary>
        [Column("AccountFolder")]
        Account,
        [Column("AccountsFolder")]
        Accounts,
        [Column("ChartPanelTemplatesFolder")]
        ChartPanelTemplates,
        [Column("DomPanelTemplatesFolder")]
        DomPanelTemplates,
        [Column("HeatmapPanelTemplatesFolder")]
        HeatmapPanelTemplates,
        /// <summary>
        /// The workspaces' folder, which the workspace provider reads and the migration fills.
        /// </summary>
        [Column("WorkspacesFolder")]
        TimeAndSalesPanelTemplates,
        [Column("VolumeAnalysisPanelTemplatesFolder")]
        VolumeAnalysisPanelTemplates,
        /// <summary>
        /// This is the last member and takes the value 27; members appended after it leave the
        /// earlier numbers unchanged.
        /// </summary>
        [Column("LegacyLayoutsFolder")]
        LegacyLayouts
    }
}
