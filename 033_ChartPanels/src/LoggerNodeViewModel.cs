using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using Utils.Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>Логгер</summary>
internal sealed class LoggerNodeViewModel : ViewModelBase
{
    private bool _isExpanded;
    private ILoggerSource _Model;
    private string _name;
    private IEnumerable<LoggerNodeViewModel> _itemsSource;
    private LoggingLevel _loggingLevel;        
    private Guid _id;

    /// <summary>Инициализирует новый экземпляр класса <see cref="LoggerNodeViewModel"/></summary>
    /// <param name="logger">Модель.</param>
    public LoggerNodeViewModel(ILoggerSource logger)
    {
        // Setting Model through the property runs LoadLoggerProperties, so id, name, level and
        // children are filled in from the logger right away.
        Model = logger;
    }

    /// <summary>Ключ модели</summary> 
    public Guid LoggerId
    {
        get { return _id; }
        set { _id = value; }
    }

    /// <summary>Развернуто ли дерево логгеров?</summary>
    public bool IsExpanded
    {
        get => _isExpanded;
        set => SetValue(ref _isExpanded, value);
    }

    /// <summary>Логгер</summary>
    public ILoggerSource Model
    {
        get { return _Model; }
        // The callback runs only when the new model differs from the current one, so assigning the
        // same logger again does not reload its properties.
        set => SetValue(ref _Model, value, () => LoadLoggerProperties(value));
    }

    /// <summary>Имя логгера</summary>
    public string Name
    {
        get => _name;
        set => SetValue(ref _name, value);
    }

    /// <summary>Входная точка для генерации структуры иерархии логгеров элементов списка</summary>
    public IEnumerable<LoggerNodeViewModel> ItemsSource
    {
        get => _itemsSource;
        set => SetValue(ref _itemsSource, value);
    }

    /// <summary>Уровень логирования</summary>
    public LoggingLevel LoggingLevel
    {
        get => _loggingLevel;
        // A changed level is pushed straight into the model; an equal value skips the callback.
        set => SetValue(ref _loggingLevel, value, () => ChangeLoggingLevel(value));
    }

    /// <summary>Установка свойств для логгера</summary>
    /// <param name="logger">Логгер.</param>
    private void LoadLoggerProperties(ILoggerSource logger)
    {
        LoggerId = logger.LoggerId;
        // Backing fields are written directly, so loading a model raises no change notification
        // for Name, LoggingLevel or ItemsSource, and LoggingLevel does not write the level back to
        // the model.
        _name = logger.LoggerName;
        _loggingLevel = logger.LoggingLevel;
        // Select is lazy: child view models are created anew each time ItemsSource is enumerated,
        // so two enumerations give different node instances.
        _itemsSource = logger.ChildLoggerSources.Select(ConvertLoggerSourceToLoggerViewModel);
    }
    /// <summary>Изменение уровня логирования</summary>
    /// <param name="newLevel">Новое значение уровня логирования.</param>
    private void ChangeLoggingLevel(LoggingLevel newLevel)
    {
        // Throws if Model is null, since the level is written into it.
        Model.LoggingLevel = newLevel;
    }

    /// <summary>Создание дочернего LoggerNodeViewModel на основе интерфейса ILoggerSource</summary>
    /// <param name="logger">Логгер.</param>
    /// <returns> LoggerNodeViewModel</returns>
    private LoggerNodeViewModel ConvertLoggerSourceToLoggerViewModel(ILoggerSource logger) =>
        new LoggerNodeViewModel(logger).SetParentViewModel(this);
}
