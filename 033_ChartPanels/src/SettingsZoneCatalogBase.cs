using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using BRARIVIA.Platform.Settings.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;
using Utils.Common.Settings;

/// <summary>
/// Параметры часовых поясов
/// </summary>
internal abstract class SettingsZoneCatalogBase : ITimeZoneStore
{
    /// <summary>
    /// Имя файла
    /// </summary>
    private readonly string settingsFileName;
    /// <summary>
    /// Группа настроек
    /// </summary>
    private readonly SettingsGroup settingsGroup;
    /// <summary>
    /// Настройки часовых поясов
    /// </summary>
    private readonly Lazy<ConcurrentDictionary<string, BRARIVIA.Platform.Settings.Common.TimeZoneSettings>> timeZoneSettings;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="fileName">Имя файла</param>
    /// <param name="settings">Группа настроек</param>
    protected SettingsZoneCatalogBase(string fileName, SettingsGroup settings)
    {
        if (fileName == null)
        {
            throw new ArgumentNullException(nameof(fileName));
        }

        if (settings == null)
        {
            throw new ArgumentNullException(nameof(settings));
        }

        settingsFileName = fileName;
        settingsGroup = settings;
        // Settings are loaded and merged only on first use. With the default Lazy mode, an
        // exception from initialisation is cached and rethrown on every later access.
        timeZoneSettings = new Lazy<ConcurrentDictionary<string, BRARIVIA.Platform.Settings.Common.TimeZoneSettings>>(InternalInitializeSettings);
    }

    /// <summary>
    /// Получить исходные настройки часовых поясов
    /// </summary>
    /// <returns>Настройки часовых поясов</returns>
    protected abstract IEnumerable<BRARIVIA.Platform.Settings.Common.TimeZoneSettings> GetSourceZones();

    /// <summary>
    /// Проверить, есть ли созданные настройки по часовому поясу
    /// </summary>
    /// <returns>Результат проверки</returns>
    public bool HasTimeZoneChanges()
    {
        // Returns true whenever initialisation succeeds and false only when it throws. The result
        // does not depend on whether any entry was created or edited.
        bool result;
        try
        {
            if (timeZoneSettings.Value == null)
            {
                throw new ArgumentNullException(nameof(timeZoneSettings.Value));
            }

            result = true;
        }
        catch (Exception exception)
        {
            this.LogError("Произошла ошибка при проверке наличия часового пояса.", exception);
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Получить список часовых поясов
    /// </summary>
    /// <returns>Список</returns>
    public IEnumerable<BRARIVIA.Platform.Settings.Common.TimeZoneSettings> GetTimeZones()
    {
        return timeZoneSettings.Value.Values;
    }

    /// <summary>
    /// Сохранить настройки часовых поясов
    /// </summary>
    /// <param name="timeZones">настройки часовых поясов</param>
    public virtual void SetTimeZones(IEnumerable<BRARIVIA.Platform.Settings.Common.TimeZoneSettings> timeZones)
    {
        if (timeZones == null)
        {
            throw new ArgumentNullException(nameof(timeZones));
        }

        // Only the file is written. The in-memory dictionary is left as it was, so GetTimeZones
        // keeps returning the entries built at first load.
        settingsGroup.Save(settingsFileName, timeZones);
    }

    /// <summary>
    /// Получить код биржи
    /// </summary>
    /// <param name="instrument">Инструмент</param>
    /// <returns>Код биржи</returns>
    protected string GetExchangeCode(InstrumentFeed instrument)
    {
        return instrument.Exchange.ExchangeCode;
    }

    /// <summary>
    /// Выделить настройку часового пояса <paramref name="target"/>, иначе создать новую
    /// </summary>
    /// <param name="target">Название цели</param>
    /// <param name="settings">Настройки по часовому поясу</param>
    /// <returns>Результат выделения</returns>
    protected bool TryGetZone(string target, out BRARIVIA.Platform.Settings.Common.TimeZoneSettings settings)
    {
        // Always returns true. An unknown target gets a new entry with only Target set. It stays
        // in memory and is written to disk only if passed to SetTimeZones.
        settings = timeZoneSettings.Value.GetOrAdd(target, name => new BRARIVIA.Platform.Settings.Common.TimeZoneSettings { Target = name });
        return true;
    }

    /// <summary>
    /// Внутренняя инициализация настроек
    /// </summary>
    /// <param name="hashSet">Набор настроек</param>
    /// <param name="timeZones">Часовые пояса</param>
    protected virtual void AddZones
    (
        HashSet<BRARIVIA.Platform.Settings.Common.TimeZoneSettings> hashSet,
        IEnumerable<BRARIVIA.Platform.Settings.Common.TimeZoneSettings> timeZones
    )
    {
        hashSet.AddRange(timeZones);
    }

    /// <summary>
    /// Выделить настройки часовых поясов
    /// </summary>
    /// <returns>Настройки часовых поясов</returns>
    protected virtual IEnumerable<BRARIVIA.Platform.Settings.Common.TimeZoneSettings> LoadZones()
    {
        // An empty array is passed as the fallback value for the file load.
        return settingsGroup.Load<IEnumerable<BRARIVIA.Platform.Settings.Common.TimeZoneSettings>>(settingsFileName, Array.Empty<BRARIVIA.Platform.Settings.Common.TimeZoneSettings>);
    }

    /// <summary>
    /// Внутренняя инициализация настроек
    /// </summary>
    /// <returns>Хэш-набор настроек часовых поясов</returns>
    private ConcurrentDictionary<string, BRARIVIA.Platform.Settings.Common.TimeZoneSettings> InternalInitializeSettings()
    {
        // Saved entries go into the set first. HashSet ignores later additions that compare equal,
        // so a saved entry wins over a source entry with the same Target. For example, saved "X"
        // plus source "X" leaves only the saved "X".
        var hashSet = new HashSet<BRARIVIA.Platform.Settings.Common.TimeZoneSettings>(
            LoadZones(),
            new ZoneComparer());

        // Derived classes can override AddZones to change how source zones merge with the loaded
        // ones.
        AddZones(hashSet, GetSourceZones());

        // Keys are Target values. A null Target throws ArgumentNullException. Two entries of
        // different runtime types with the same Target both survive the set but make this
        // constructor throw on the duplicate key.
        return new ConcurrentDictionary<string, BRARIVIA.Platform.Settings.Common.TimeZoneSettings>(
            hashSet.Select(settings => new KeyValuePair<string, BRARIVIA.Platform.Settings.Common.TimeZoneSettings>(
                settings.Target,
                settings)));
    }

    /// <summary>
    /// Сравнение настроек часовых поясов по цели
    /// </summary>
    private sealed class ZoneComparer : IEqualityComparer<BRARIVIA.Platform.Settings.Common.TimeZoneSettings>
    {
        /// <summary>
        /// Сравнить настройки
        /// </summary>
        /// <param name="x">Первые настройки</param>
        /// <param name="y">Вторые настройки</param>
        /// <returns>Результат сравнения</returns>
        public bool Equals(BRARIVIA.Platform.Settings.Common.TimeZoneSettings x, BRARIVIA.Platform.Settings.Common.TimeZoneSettings y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null)
            {
                return false;
            }

            if (y == null)
            {
                return false;
            }

            // Entries of different runtime types are never equal, even with the same Target.
            if (x.GetType() != y.GetType())
            {
                return false;
            }

            return x.Target == y.Target;
        }

        /// <summary>
        /// Получить хэш-код настроек
        /// </summary>
        /// <param name="obj">Настройки</param>
        /// <returns>Хэш-код</returns>
        public int GetHashCode(BRARIVIA.Platform.Settings.Common.TimeZoneSettings obj)
        {
            // The hash uses Target only, matching Equals, so equal entries always hash alike. A
            // null Target hashes to 0.
            return (obj.Target != null ? obj.Target.GetHashCode() : 0) * 397;
        }
    }
}
