/*
 * Edits an Exchange through bindable properties. When a model arrives, its code, name, time zone,
 * working times and first weekday are copied into the properties. Save writes them back onto that
 * model, while CreateItem builds a fresh Exchange from them. Before closing, the injected lookup
 * checks the code: a new exchange is refused when the code is already known, an existing one when
 * it is not, and both cases show a warning dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using ChartPanels;
using DevExpress.Mvvm;
using Utils.Common;
using BRARIVIA.Localization;
using BRARIVIA.Docking.Extensions;

internal sealed class ExchangeEditViewModel2 : EditViewModelBase<OBVENO.DataFeedsCore.Exchange>
{
    /// <summary>
    /// Set once in the constructor and never null; used only to test whether an exchange code is
    /// already registered.
    /// </summary>
    private readonly IExchangeLookup _manager;

    public ExchangeEditViewModel2(IExchangeLookup manager)
    {
        if (manager == null)
            throw new ArgumentNullException(nameof(manager));

        _manager = manager;
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Code), GroupName = nameof(Strings.Common))]
    [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.RequiredErrorMessage))]
    public string Code
    {
        get => _code;
        set => SetProperty(ref _code, value);
    }

    private string _code;

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Name), GroupName = nameof(Strings.Common))]
    [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.RequiredErrorMessage))]
    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    private string _name;

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TimeZone), GroupName = nameof(Strings.Common))]
    [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.RequiredErrorMessage))]
    public TimeZoneInfo TimeZoneInfo
    {
        get => _timeZoneInfo;
        set => SetProperty(ref _timeZoneInfo, value);
    }

    private TimeZoneInfo _timeZoneInfo;

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.WorkingTimes), GroupName = nameof(Strings.Common))]
    [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.RequiredErrorMessage))]
    [TypeConverter(typeof(WorkingTimeListConverter))]
    [WorkingTimesValidation]
    public List<OBVENO.DataFeedsCore.WorkingTime> WorkingTimes
    {
        get => _workingTimes;
        set => SetProperty(ref _workingTimes, value);
    }

    private List<OBVENO.DataFeedsCore.WorkingTime> _workingTimes;

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.FirstDayOfWeek), GroupName = nameof(Strings.Common))]
    public DayOfWeek FirstDayOfWeek
    {
        get => _firstDayOfWeek;
        set => SetProperty(ref _firstDayOfWeek, value);
    }

    private DayOfWeek _firstDayOfWeek;

    protected override void OnModelChanged(OBVENO.DataFeedsCore.Exchange model)
    {
        Code = model.Code;
        Name = model.Name;
        TimeZoneInfo = model.TimeZoneInfo;
        // The model's list instance is shared here, not copied; Save later gives the model a copy
        // instead.
        WorkingTimes = model.WorkingTimes;
        FirstDayOfWeek = model.FirstDayOfWeek;
    }

    public override void Save()
    {
        Model.Name = Name;
        Model.Code = Code;
        // Code is written to both Code and ExchangeCode, so the two are equal after every save.
        Model.ExchangeCode = Code;
        Model.TimeZoneInfo = TimeZoneInfo;
        // ToList stores a new list, so later in-place changes to this view model's list do not
        // reach the saved model; it throws if WorkingTimes is null.
        Model.WorkingTimes = WorkingTimes.ToList();
        Model.FirstDayOfWeek = FirstDayOfWeek;
    }

    protected override void OnNewClosing(CancelEventArgs e)
    {
        if (CodeAlreadyExists())
        {
            GetService<IDialogService>("service")
                .ShowMessageBox(this, (c) => c
                    .Caption(Strings.NewExchange)
                    .Message(Strings.ExchangeCodeAlredyExists.Put(Code))
                    .Icon(System.Windows.MessageBoxImage.Warning)
                    .Buttons(System.Windows.MessageBoxButton.OK));

            // Cancelling stops the close so the user can pick another code.
            e.Cancel = true;
        }
    }

    protected override void OnExistingClosing(CancelEventArgs e)
    {
        // This is the inverse of the new-item rule: an edited exchange must keep a code the lookup
        // still knows, so changing it to an unknown code is refused.
        if (!CodeAlreadyExists())
        {
            GetService<IDialogService>("service")
                .ShowMessageBox(this, (c) => c
                    .Caption(Strings.EditExchange)
                    .Message(Strings.ExchangeCodeAlredyNotExists.Put(Code))
                    .Icon(System.Windows.MessageBoxImage.Warning)
                    .Buttons(System.Windows.MessageBoxButton.OK));

            e.Cancel = true;
        }
    }

    private bool CodeAlreadyExists()
    {
        // Checks the current, possibly edited, Code rather than the code the model arrived with.
        return _manager.HasExchange(Code);
    }
    public override OBVENO.DataFeedsCore.Exchange CreateItem()
    {
        // The new item receives the WorkingTimes list instance itself, not a copy.
        return new OBVENO.DataFeedsCore.Exchange
        {
            Code = Code,
            Name = Name,
            TimeZoneInfo = TimeZoneInfo,
            WorkingTimes = WorkingTimes,
            FirstDayOfWeek = FirstDayOfWeek,
        };
    }
}
