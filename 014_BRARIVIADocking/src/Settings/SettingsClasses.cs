using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows;
using DevExpress.Xpf.Layout.Core;

namespace BRARIVIA.Docking.Settings
{
  #region PanelSettings

  /// <summary>
  /// Настройки панели
  /// </summary>
  public class PanelSettings
  {
    /// <summary>
    /// Получить или установить значение, указывающие идентификатор контрола/параметра панели.
    /// Для параметра панели Id формируется следующим образом: 
    /// - для системных параметров - из ключа параметра в таблице Parameter.
    /// - для пользовательских - из констаты панели OpenParameters.SCustomParameterID + Idx, где Idx - порядковый номер параметра в наборе параметров панели; 
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Получить или установить значение, указывающее идентификатор логгера
    /// Используется только для панелей, созданных из шаблонов типа 'ACHE32'. 
    /// Для таких панелей TargetName - это Id логгера на котором находится панель.
    /// Для возможности восстановления таких панелей надо хранить информацию о логгере в момент сохранения.
    /// </summary>
    public Guid? LoggerId { get; set; }

    /// <summary>
    /// Получить или установить значение, указывающее код панели
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Получить или установить значение, указывающее идентификатор представления панели
    /// </summary>
    public string LayoutId { get; set; }

    /// <summary>
    /// Получить или установить значение, указывающее заголовок панели
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// Получить или установить значение, указывающее ключ панели в словаре PanelDictionary
    /// </summary>
    public string PanelInfoKey { get; set; }

    /// <summary>
    /// Получить или установить значение, указывающее, что панель является текущей (активной)
    /// </summary>
    public bool IsActive { get; set; }

    /// <summary>
    /// Получить или установить значение, указывающее, что панель видимая
    /// </summary>
    public bool IsVisible { get; set; }

    /// <summary>
    /// Получить или установить значение, указывающее имя логгера
    /// </summary>
    public string TargetName { get; set; }

    /// <summary>
    /// Получить или установить значение, указывающее параметр панели
    /// </summary>
    public object Parameter { get; set; }

    /// <summary>
    /// Получить или установить значение, является ли окно поверх всех остальных окон или нет
    /// </summary>
    public bool Topmost { get; set; }

    /// <summary>
    /// Получить или установить значение, указывающее, что панель не будет загружаться автоматически
    /// </summary>
    [IgnoreDataMember]
    public bool SkipOnLoad { get; set; }

    /// <summary>
    /// Получить или установить значение, указывающее, причину невозможности загрузки панели
    /// </summary>
    [IgnoreDataMember]
    public SkipLoadTypes SkipLoadType { get; set; }

    /// <summary>
    /// Получить или установить значение, которое указывает номер активной закладки сгруппированной панели
    /// </summary>
    public int? SelectedGroup { get; set; }
  }

  #endregion

  /// <summary>
  /// Settings for one parameter of a panel template; the value is typed as object and is virtual so
  /// a derived template can narrow or wrap it.
  /// </summary>
  public class ParameterTemplateSettings
  {
    /// <summary>
    /// Holds the stored value as a plain object, so after a JSON round trip its runtime type
    /// depends on the serializer rather than on the type that was saved.
    /// </summary>
    public virtual object Value { get; set; }

    /// <summary>
    /// Separates system parameters from user-defined ones, which matches the two ways
    /// PanelSettings.Id is formed.
    /// </summary>
    public bool IsSystem { get; set; }
  }

  #region WindowSettings

  /// <summary>
  /// Описывает настройки и позиции главного окна приложения.
  /// </summary>
  public class WindowSettings
  {
    /// <summary>
    /// Получает значение, указывающее на нормальное состояние прямоугольного окна.
    /// </summary>
    public Rect WPFNormalRect { get; set; }

    /// <summary>
    /// Получает значение, указывающее на минимальное состояние окна.
    /// </summary>
    public Point MinPosition { get; set; }

    /// <summary>
    /// Получает значение, указывающее на нормальное состояние окна.
    /// </summary>
    public Rect NormalPosition { get; set; }

    /// <summary>
    /// Получает значение, указывающее на последнюю стабильную позицию окна
    /// </summary>
    public Point MaxPosition { get; set; }

    /// <summary>
    /// Получает значение, указывающее предыдущее состояние окна.
    /// </summary>
    public WindowState WindowState { get; set; }

    /// <summary>
    /// Получает или установить значение, указывающую информацию об предыдущем прямоугольнике окна
    /// </summary>
    public Rect? PreviousWindowRect { get; set; }

    /// <summary>
    /// Получает или устанавливает некоторую информацию о прямоугольнике пользовательского интерфейса
    /// </summary>
    public int Flags { get; set; }
  }

  #endregion

  #region WorkspaceSettings

  /// <summary>
  /// Представляет рабочие настройки приложения.
  /// </summary>
  public class WorkspaceSettings
  {
    /// <summary>
    /// Every collection starts out empty rather than null, so a freshly created workspace can be
    /// enumerated and added to without null checks.
    /// </summary>
    public WorkspaceSettings()
    {
      // These are only defaults; a deserializer that writes the properties can still replace them
      // with null if the stored data has null there.
      Layouts = new List<LayoutSettings>();
      Panels = new List<PanelSettings>();
      SinglePanels = new List<PanelSettings>();
      // An empty array rather than null keeps this compatibility field safe to enumerate even when
      // nothing was stored.
      ExtendedParameters = new object[] {};
    }

    /// <summary>
    /// Название набора настроек рабочей области
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public string Name { get; set; }

    /// <summary>
    /// Пользовательские представления приложения.
    /// </summary>
    public ICollection<LayoutSettings> Layouts { get; set; }

    /// <summary>
    /// Получает значение, указывающее на координаты прямоугольника, ограничивающего окно.
    /// </summary>
    [Obsolete("Use property WorkspaceSettings.MainWindowSettings")]
    public Rect? WindowNormalRect { get; set; }

    /// <summary>
    /// Получает значение, указывающие на координаты максимизированного окна.
    /// </summary>
    [Obsolete("Use property WorkspaceSettings.MainWindowSettings")]
    public Rect? WindowMaximizedRect { get; set; }

    /// <summary>
    /// Получает значение, указывающие состояния окна. 
    /// </summary>
    [Obsolete("Use property WorkspaceSettings.MainWindowSettings")]
    public WindowState? WindowState { get; set; } = System.Windows.WindowState.Normal;

    /// <summary>
    /// Получает значение, указывающее на состояние окна поверх всех остальных окон.
    /// </summary>
    public bool WindowTopmost { get; set; }

    /// <summary>
    /// Получает или устанавливает перечисление System.Windows.WindowStartupLocation, показывающее местоположение главного окна.
    /// </summary>
    public WindowStartupLocation WindowStartupLocation { get; set; } = WindowStartupLocation.CenterScreen;

    /// <summary>
    /// Получает или устанавливает настройки панелей в формате XML.
    /// </summary>
    public string LayoutString { get; set; }

    #region New

    /// <summary>
    /// Получает или устанавливает настройки главного окна.
    /// </summary>
    public WindowSettings MainWindowSettings { get; set; }

    /// <summary>
    /// Коллекция параметров панелей, которые открываются одна страница. 
    /// При восстановлении сатрницы сохраняется порядок расположения панелей на странице.
    /// </summary>
    public ICollection<PanelSettings> SinglePanels { get; set; }

    /// <summary>
    /// Коллекция параметров панелей, которые открываются индивидуально каждая на своей странице.
    /// </summary>
    public ICollection<PanelSettings> Panels { get; set; }

    /// <summary>
    /// В целях совместимости с предыдущими версиями, держим пока этот массив.   
    /// </summary>
    public object[] ExtendedParameters { get; set; }

    /// <summary>
    /// Получает или устанавлиавет значение, указывающее на то, что пользователю больше не надо сообщать о том, что панели, не загруженные автоматически, можно загрузить вручную.
    /// </summary>
    public bool DoNotShowSkipPanelsOnLoadAgain { get; set; }

    #endregion
  }

  #endregion

  #region WorkspacesListSettings

  /// <summary>
  /// Настройки списка рабочих областей
  /// </summary>
  public class WorkspacesListSettings
  {
    /// <summary>
    /// Ключ настроек
    /// </summary>
    public const string Key = "WorkspacesList";

    /// <summary>
    /// The window state is kept here as a string, unlike the WindowState enum used in
    /// WorkspaceSettings, so callers must convert it themselves.
    /// </summary>
    public string WindowState { get; set; }
  }

  #endregion
}
