/*
 * Builds a grid of timeframe buttons grouped by chart type and raises a bubbling routed event with
 * new TimeFrameParameters when one is clicked. Init stores a TimeFrameViewModel and subscribes
 * UpdateVisual to its OnChanged, so every model change rebuilds the grid from
 * _timeFrames.TimeFrames; DeInit removes that subscription. Init must run before SetParameters or
 * UpdateVisual, because UpdateVisual reads _timeFrames. SetParameters records the current
 * parameters and the chart types to hide, copies their settings into the bindable properties, and
 * rebuilds. AllowChartPeriods only enables or disables existing labels and buttons, found through
 * their Tag values, without rebuilding.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using DevExpress.Xpf.Editors.Helpers;

using BRARIVIA.Controls.Chart.Elements;

using Utils.Common.Collections;
using Utils.Common.Localization;
using Utils.Xaml;

namespace BRARIVIA.Controls.Chart.TimeFrameSelector;

/// <summary>
/// Выбор таймфрейма индикаторов.
/// </summary>
public partial class TimeFrameSelector: INotifyPropertyChanged
{
    #region Поля

    /// <summary>
    /// Список периодов.
    /// </summary>
    private List<SyveFen.ChartPeriod> _notSupportedPeriods = new();

    /// <summary>
    /// Параметры.
    /// </summary>
    private TimeFrameParameters _parameters;

    /// <summary>
    /// Необходимо ли автоматически определять количество дней с данными.
    /// </summary>
    private bool _autoDaysCount = true;

    /// <summary>
    /// Необходимо ли автоматически определять время конца.
    /// </summary>
    private bool _autoEndTime = true;

    /// <summary>
    /// Кастомная дата.
    /// </summary>
    private DateTime? _customSelectedDate;

    /// <summary>
    /// Кастомное количество дней.
    /// </summary>
    private int _customDaysCount = 1;

    /// <summary>
    /// Модель таймфреймов.
    /// </summary>
    private TimeFrameViewModel _timeFrames;

    /// <summary>
    /// Событие изменения параметра.
    /// </summary>
    private PropertyChangedEventHandler _propertyChanged;
    #endregion

    #region Конструкторы

    /// <summary>
    /// Инициализация и подготовка к работе.
    /// </summary>
    public TimeFrameSelector()
    {
        InitializeComponent();
        // Bindings in the XAML resolve against this control's own properties, whose setters raise
        // PropertyChanged.
        DataContext = this;
    }
    #endregion

    #region События

    /// <summary>
    /// Обработчик события смены таймфрейма.
    /// </summary>
    public delegate void ChangeTimeFrameRoutedEventHandler(object sender, TimeFrameParametersEventArgs e);

    /// <summary>
    /// Случилось нажатие пользователем на таймфрейм.
    /// </summary>
    public static readonly RoutedEvent ChangeTimeFrameEvent = EventManager.RegisterRoutedEvent(nameof(ChangeTimeFrameClick), RoutingStrategy.Bubble, typeof(ChangeTimeFrameRoutedEventHandler), typeof(TimeFrameSelector));

    /// <summary>
    /// Случилось нажатие пользователем на таймфрейм.
    /// </summary>
    public event ChangeTimeFrameRoutedEventHandler ChangeTimeFrameClick
    {
        // The CLR event only forwards to AddHandler, so handlers are attached to
        // ChangeTimeFrameEvent, which bubbles and also reaches handlers on ancestor elements.
        add => AddHandler(ChangeTimeFrameEvent, value);
        remove => RemoveHandler(ChangeTimeFrameEvent, value);
    }
    #endregion

    #region Свойства

    /// <summary>
    /// Цвет разделителя.
    /// </summary>
    public static readonly DependencyProperty SeparatorBrushProperty =
        DependencyProperty.Register(nameof(SeparatorBrush), typeof(Brush), typeof(TimeFrameSelector));

    /// <summary>
    /// Необходимо ли автоматически определять количество дней с данными.
    /// </summary>
    public bool AutoDaysCount
    {
        get => _autoDaysCount;
        set
        {
            _autoDaysCount = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Необходимо ли автоматически определять время конца.
    /// </summary>
    public bool AutoEndTime
    {
        get => _autoEndTime;
        set
        {
            _autoEndTime = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Кастомное количество дней.
    /// </summary>
    public int CustomDaysCount
    {
        get => _customDaysCount;
        set
        {
            // Values below 1 are clamped, so 0 or -5 is stored as 1, and CreateParameters never
            // hands out a count below 1.
            _customDaysCount = Math.Max(1, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Кастомная дата.
    /// </summary>
    public DateTime? CustomSelectedDate
    {
        get => _customSelectedDate;
        set
        {
            _customSelectedDate = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Цвет разделителя.
    /// </summary>
    public Brush SeparatorBrush
    {
        get => (Brush)GetValue(SeparatorBrushProperty);
        set => SetValue(SeparatorBrushProperty, value);
    }

    /// <summary>
    /// Команда для кнопки "открыть настройки".
    /// </summary>
    public static readonly DependencyProperty SettingsCommandProperty =
    DependencyProperty.Register(nameof(SettingsCommand), typeof(ICommand), typeof(TimeFrameSelector),
        new PropertyMetadata(null));

    /// <summary>
    /// Команда для кнопки "открыть настройки".
    /// </summary>
    public ICommand SettingsCommand
    {
        get => (ICommand)GetValue(SettingsCommandProperty);
        set => SetValue(SettingsCommandProperty, value);
    }

    /// <summary>
    /// Типы графиков, которые необходимо добавить в селектор.
    /// </summary>
    public static readonly DependencyProperty AllowChartPeriodsProperty =
        DependencyProperty.Register(nameof(AllowChartPeriods), typeof(IEnumerable<SyveFen.ChartPeriod>), typeof(TimeFrameSelector),
            new PropertyMetadata(null, SetChartPeriodsProperty));

    /// <summary>
    /// Типы графиков, которые необходимо добавить в селектор.
    /// </summary>
    public IEnumerable<SyveFen.ChartPeriod> AllowChartPeriods
    {
        get => (IEnumerable<SyveFen.ChartPeriod>)GetValue(AllowChartPeriodsProperty);
        set => SetValue(AllowChartPeriodsProperty, value);
    }

    /// <summary>
    /// Релиза свойства типа графиков.
    /// </summary>
    private static void SetChartPeriodsProperty(DependencyObject selector, DependencyPropertyChangedEventArgs e)
        => ((TimeFrameSelector)selector).SetChartPeriodsPropertyImpl(e.NewValue as IEnumerable<SyveFen.ChartPeriod>);
    #endregion

    #region Методы

    /// <summary>
    /// Задать параметры.
    /// </summary>
    public void SetParameters(
        TimeFrameParameters parameters,
        List<SyveFen.ChartPeriod> notSupportedPeriods)
    {
        // The list must not be null, since UpdateVisual calls Contains on it for every group.
        _parameters = parameters;
        _notSupportedPeriods = notSupportedPeriods;
        // The flags are inverted because the control stores "automatic" while the parameters store
        // "load custom"; a CustomDaysCount of 0 in the parameters arrives here as 1 through the
        // clamping setter.
        Dispatcher.GuiAsync(() =>
        {
            AutoDaysCount = !parameters.LoadCustomDaysCount;
            AutoEndTime = !parameters.LoadCustomEndDate;
            CustomDaysCount = parameters.CustomDaysCount;
            CustomSelectedDate = parameters.CustomEndDate;
        }, true);
        UpdateVisual();
    }

    /// <summary>
    /// Инициализация таймфреймов по значению.
    /// </summary>
    public void Init(TimeFrameViewModel model)
    {
        _timeFrames = model;
        // Every OnChanged rebuilds the whole grid; DeInit is the matching unsubscribe.
        model.OnChanged += UpdateVisual;
        UpdateVisual();
    }

    /// <summary>
    /// Блокировщик событий.
    /// </summary>
    public void DeInit()
    {
        _timeFrames.OnChanged -= UpdateVisual;
    }

    /// <summary>
    /// Обновить визуал.
    /// </summary>
    public void UpdateVisual()
    {
        // The grid is rebuilt from scratch, so the previously created buttons and their Click
        // handlers are discarded together with the other children.
        MainGrid.Children.Clear();
        var separator = new Rectangle()
        {
            VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
            Fill = SeparatorBrush,
            Width = 1,
        };
        var buttonStyle = TryFindResource("TimeFrameButton") as Style;
        var toDelete = new List<ColumnDefinition>();
        // The separator sits in column 1 between the labels and the buttons; a row span of 100
        // covers the rows added below, two per group, so up to 50 groups.
        separator.SetValue(Grid.ColumnProperty, 1);
        separator.SetValue(Grid.RowSpanProperty, 100);
        MainGrid.Children.Add(separator);
        MainGrid.RowDefinitions.Clear();
        var index = 0;
        // The first two column definitions (labels and separator) are kept and the rest are
        // removed, so with 5 columns, columns 3 to 5 go; they are collected first because
        // ColumnDefinitions cannot be modified while it is being enumerated.
        foreach (var column in MainGrid.ColumnDefinitions)
        {
            index++;
            if (index <= 2)
            {
                continue;
            }

            toDelete.Add(column);
        }

        foreach (var column in toDelete)
        {
            MainGrid.ColumnDefinitions.Remove(column);
        }

        // When AllowChartPeriods is unset, types is null and IsAllowed enables every group.
        var types = AllowChartPeriods?.CastToArray();
        var converter = new SyveFen.EnumTypeConverter(typeof(SyveFen.ChartPeriod));
        {
            // Row starts at -1 and grows by 2 per shown group, so the first group's content lands
            // in row 1 and the second in row 3, with the 2-pixel spacer rows at 0, 2 and so on.
            var row = -1;
            var columnsCount = 0;
            foreach (var group in _timeFrames.TimeFrames)
            {
                // Groups with no values, or whose chart type is listed as not supported, get no
                // rows, label or buttons.
                if (!group.TimeFrameValues.Any() || _notSupportedPeriods.Contains(group.ChartType))
                {
                    continue;
                }

                MainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2) });
                MainGrid.RowDefinitions.Add(new RowDefinition());
                row += 2;
                var enabled = IsAllowed(types, group.ChartType);
                // Tag holds the group so that SetChartPeriodsPropertyImpl can later find this
                // label and toggle it.
                var label = new System.Windows.Controls.TextBlock()
                {
                    IsEnabled = enabled,
                    Tag = group,
                    Text = converter.GetDisplayName(group.ChartType),
                };
                MainGrid.Children.Add(label);
                label.SetValue(Grid.RowProperty, row);

                // ColumnIndex is incremented before use, so the first button lands in column 2. A
                // column is added only when a group needs more than any earlier group: groups of
                // 3, 2 and 4 values add 3, 0 and 1 columns, and the total equals the largest
                // group's size.
                var columnIndex = 1;
                var periods = group.TimeFrameValues.ToArray();
                foreach (var val in periods)
                {
                    columnIndex++;
                    if (columnIndex > columnsCount)
                    {
                        columnsCount++;
                        MainGrid.ColumnDefinitions.Add(new ColumnDefinition());
                    }
                    
                    // The group and value pair in Tag is read back both by the click handler and
                    // by SetChartPeriodsPropertyImpl.
                    var tag = new Tuple<TimeFrameGroup, BaseTimeFrameValue>(group, val);
                    var btn = new Button()
                    {
                        IsEnabled = enabled,
                        Content = val,
                        Style = buttonStyle,
                        Tag = tag,
                    };
                    // The pair is taken from the sender's Tag, and the result is kept in
                    // _parameters so the change button can reissue it later with updated custom
                    // settings.
                    void OnClick(object sender, RoutedEventArgs e)
                    {
                        var pair = ((Button)sender).Tag as Tuple<TimeFrameGroup, BaseTimeFrameValue>;
                        var parameters = CreateParameters(pair.Item1.ChartType, pair.Item2);
                        _parameters = parameters;
                        RaiseChangedEvent(parameters);
                    }

                    btn.Click += OnClick;
                    MainGrid.Children.Add(btn);
                    btn.SetValue(Grid.RowProperty, row);
                    btn.SetValue(Grid.ColumnProperty, columnIndex);
                }
            }
        }
    }

    /// <summary>
    /// Установить свойство.
    /// </summary>
    private void SetChartPeriodsPropertyImpl(IEnumerable<SyveFen.ChartPeriod> data)
    {
        // Only children tagged with a group (labels) or with a group and value pair (buttons) are
        // toggled; the untagged separator matches neither case.
        var types = data?.CastToArray();
        foreach (var child in MainGrid.Children)
        {
            if (child is not FrameworkElement e)
            {
                continue;
            }

            switch (e.Tag)
            {
                case TimeFrameGroup group:
                    e.IsEnabled = IsAllowed(types, group.ChartType);
                    break;
                case Tuple<TimeFrameGroup, BaseTimeFrameValue> tag:
                    e.IsEnabled = IsAllowed(types, tag.Item1.ChartType);
                    break;
            }
        }
    }

    /// <summary>
    /// Разрешён ли тип графика.
    /// </summary>
    private bool IsAllowed(IEnumerable<SyveFen.ChartPeriod> types, SyveFen.ChartPeriod chartPeriod)
        => types == null || types.Contains(chartPeriod);

    /// <summary>
    /// Снята галочка автоматического времени конца.
    /// </summary>
    private void CheckBox1_OnChecked(object sender, RoutedEventArgs e)
        => CustomSelectedDate = DateTime.Now;

    /// <summary>
    /// Установлена галочка автоматического времени конца.
    /// </summary>
    private void AutoEndTimeCheckBox_OnChecked(object sender, RoutedEventArgs e)
        => CustomSelectedDate = null;

    /// <summary>
    /// Создать параметры из кнопки.
    /// </summary>
    private TimeFrameParameters CreateParameters(SyveFen.ChartPeriod chartPeriod, BaseTimeFrameValue tag)
    {
        // The flags are inverted back from the auto properties; without a custom date the end date
        // is the current time, and the CustomEndDate setter ignores any date with a year of 1999
        // or earlier.
        var parameters = new TimeFrameParameters
        {
            Period = chartPeriod,
            PeriodParameters = tag,
            LoadCustomDaysCount = !AutoDaysCount,
            CustomDaysCount = CustomDaysCount,
            LoadCustomEndDate = !AutoEndTime,
            CustomEndDate = CustomSelectedDate ?? DateTime.Now,
        };
        return parameters;
    }

    /// <summary>
    /// Дернуть событие.
    /// </summary>
    private void RaiseChangedEvent(TimeFrameParameters parameters)
    {
        // RoutedEvent has to be set on the arguments, because RaiseEvent rejects arguments without
        // one.
        var t = new TimeFrameParametersEventArgs()
        {
            RoutedEvent = ChangeTimeFrameEvent,
            Parameters = parameters,
        };
        RaiseEvent(t);
    }

    /// <summary>
    /// Нажал на кнопку "поменять".
    /// </summary>
    private void Button_OnClick1(object sender, RoutedEventArgs e)
    {
        // Until SetParameters has run or a timeframe button has been clicked there is nothing to
        // reissue, so the button does nothing.
        if (_parameters == null)
        {
            return;
        }
        // The current period and value are reused, but the custom days and end date are read
        // afresh from the controls, so toggling a checkbox takes effect only after this click.
        var parameters = CreateParameters(_parameters.Period, _parameters.PeriodParameters);
        _parameters = parameters;
        RaiseChangedEvent(parameters);
    }

    /// <summary>
    /// Нажал на кнопку "открыть настройки".
    /// </summary>
    private void SettingsButton_OnClick(object sender, RoutedEventArgs e)
        => SettingsCommand?.TryExecute(null);

    /// <summary>
    /// Случилось изменение параметра.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
        // The handlers are kept in an explicit delegate field, which OnPropertyChanged invokes.
        add => _propertyChanged += value;
        remove => _propertyChanged -= value;
    }

    /// <summary>
    /// Случилось изменение параметра.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        // CallerMemberName fills in the name of the calling property setter, so bindings refresh
        // the matching property.
        _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
}
