/*
 * Holds the log settings shown in a property editor: the maximum entry count, how many days logs
 * are kept, and whether key presses are logged. Each setter goes through SetProperty, which stores
 * the value and raises change notification only when it differs from the current one.
 */
using System.ComponentModel.DataAnnotations;
using DevExpress.Mvvm;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Core;
using BRARIVIA.Docking.Behaviors.Keys;
using BRARIVIA.Localization;

/// <summary>
/// 日志设置模型视图
/// </summary>
/// <remarks>
/// 功能：管理日志的最大条数、保存天数和按键记录配置
/// </remarks>
internal sealed class LogSettingsViewModel : ViewModelBase
{
    /// <summary>
    /// 日志最大条数
    /// </summary>
    private int _logsMaximumCount;

    /// <summary>
    /// 日志保存天数
    /// </summary>
    private int _logStoreDays;

    /// <summary>
    /// 是否记录按键
    /// </summary>
    private bool _logKeys;

    /// <summary>
    /// 初始化LogSettingsViewModel类的新实例
    /// </summary>
    public LogSettingsViewModel()
    {
        // Only the count gets a start value here, 1000, which is inside its editor range of 100 to
        // 100000. StoreDays stays 0 and LogKeys stays false.
        MaximumCount = 1000;
    }

    /// <summary>
    /// 日志最大条数
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = "LogsMaximumCount", Description = "LogsMaximumCountDescription")]
    [NumericEditor(100.0, 100000.0, DisplayFormat = "n0")]
    public int MaximumCount
    {
        get
        {
            return _logsMaximumCount;
        }
        set
        {
            // The NumericEditor bounds only limit the editor; this setter stores any int it
            // receives, as does StoreDays.
            SetProperty(ref _logsMaximumCount, value, "MaximumCount");
        }
    }

    /// <summary>
    /// 日志保存天数
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = "LogsStoreDays", Description = "LogsStoreDaysDescription")]
    [NumericEditor(1.0, 1000.0, DisplayFormat = "n0")]
    public int StoreDays
    {
        get
        {
            return _logStoreDays;
        }
        set
        {
            SetProperty(ref _logStoreDays, value, "StoreDays");
        }
    }

    /// <summary>
    /// 是否记录按键
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = "LogKeys", Description = "LogKeysDescription")]
    public bool LogKeys
    {
        get
        {
            return _logKeys;
        }
        set
        {
            SetProperty(ref _logKeys, value, "LogKeys");
        }
    }
}
