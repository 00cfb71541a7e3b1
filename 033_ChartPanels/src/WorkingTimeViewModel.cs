/*
 * Edits a working-time range as four separate values (start day and time, end day and time) on top
 * of a WorkingTime model. A change to any of the four rebuilds ValidationObject, a fresh
 * WorkingTime holding all four values, so the WorkingTimeValidation attribute can check them
 * together. OnModelChanged loads a model into the fields, SaveToModel writes the fields back into
 * that same model, and CreateItem builds a new WorkingTime from them.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

using OBVENO.DataFeedsCore;

using BRARIVIA.Localization;

internal sealed class WorkingTimeViewModel : ItemFactoryBase<WorkingTime>, IEditableModel
{
    #region Fields

    private DayOfWeek startDay;
    private TimeSpan startTime;
    private DayOfWeek endDay;
    private TimeSpan endTime;
    /// <summary>
    /// Replaced on every rebuild rather than changed in place, so each edit sets a new instance
    /// through SetValue.
    /// </summary>
    private WorkingTime validationObject;

    #endregion

    #region Properties
    
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.StartDay), 
        Description = nameof(Strings.StartDayDescription), Order = 1)]
    public DayOfWeek StartDay
    {
        get => this.startDay;
        // InitValidationObject is passed to SetValue as the step that rebuilds the validation copy
        // after this field is edited; the other three setters do the same.
        set => this.SetValue(ref this.startDay, value, this.InitValidationObject);
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.StartTime),
        Description = nameof(Strings.StartTimeDescription), Order = 2)]
    public TimeSpan StartTime
    {
        get => this.startTime;
        set => this.SetValue(ref this.startTime, value, this.InitValidationObject);
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.EndDay), 
        Description = nameof(Strings.EndDayDescription), Order = 3)]
    public DayOfWeek EndDay
    {
        get => this.endDay;
        set => this.SetValue(ref this.endDay, value, this.InitValidationObject);
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.EndTime),
        Description = nameof(Strings.EndTimeDescription), Order = 4)]
    public TimeSpan EndTime
    {
        get => this.endTime;
        set => this.SetValue(ref this.endTime, value, this.InitValidationObject);
    }

    /// <summary>
    /// Hidden from the property grid; it only carries the validation attribute for the combined
    /// range.
    /// </summary>
    [Browsable(false)]
    [WorkingTimeValidation]
    public WorkingTime ValidationObject
    {
        get => this.validationObject;
        set => this.SetValue(ref this.validationObject, value);
    }

    #endregion

    #region Methods

    private void InitValidationObject()
    {
        this.ValidationObject = this.GetValidationObject();
    }

    /// <summary>
    /// A separate object from Model, so validation runs without changing the model before
    /// SaveToModel.
    /// </summary>
    private WorkingTime GetValidationObject()
    {
        return new WorkingTime
        {
            StartTime = this.StartTime,
            StartDay = this.StartDay,
            EndTime = this.EndTime,
            EndDay = this.EndDay
        };
    }

    /// <inheritdoc />
    protected override void OnModelChanged(WorkingTime model)
    {
        // Writes the backing fields directly and skips the setters, so ValidationObject is rebuilt
        // once below rather than four times; the explicit casts turn the model's values into
        // TimeSpan and DayOfWeek.
        this.startTime = (TimeSpan)model.StartTime;
        this.startDay = (DayOfWeek)model.StartDay;
        this.endTime = (TimeSpan)model.EndTime;
        this.endDay = (DayOfWeek)model.EndDay;

        // Change notifications are raised by hand because the fields were set without SetValue.
        this.RaisePropertiesChanged(nameof(this.StartTime), nameof(this.EndTime), nameof(this.StartDay),
            nameof(this.EndDay));
        this.ValidationObject = this.GetValidationObject();
    }

    /// <summary>
    /// Gets the current view model state.
    /// </summary>
    /// <returns></returns>
    public WorkingTime SaveToModel()
    {
        // Updates and returns the existing Model instance, so anyone holding that instance sees
        // the edits.
        this.Model.StartTime = this.StartTime;
        this.Model.StartDay = this.StartDay;
        this.Model.EndTime = this.EndTime;
        this.Model.EndDay = this.EndDay;

        return this.Model;
    }

    public override WorkingTime CreateItem()
    {
        // Unlike SaveToModel, builds a new instance and leaves Model unchanged.
        return new WorkingTime
        {
            StartDay = this.StartDay,
            StartTime = this.StartTime,
            EndDay = this.EndDay,
            EndTime = this.EndTime
        };
    }

    #endregion
}
