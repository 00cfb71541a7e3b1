/*
 * Holds the fields of an order ticket and controls which of them a property grid sees. Acting as
 * its own type descriptor, it hands out only properties whose current value is not null, so
 * leaving StopPrice, Price, IsMarket, Volume or OrderFlags unset hides that row. The Ok command
 * sets IsOk and then closes the window through the ICurrentWindowService obtained from its
 * services, so callers can read IsOk once the window is gone.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using OBVENO.DataFeedsCore;
using ChartPanels;
using Money = ChartPanels.Money;
using DevExpress.Mvvm;
using BRARIVIA.Localization;

[ClassFeature]
internal sealed class OrderTicketViewModel : ViewModelBase, ICustomTypeDescriptor
{
    [Browsable(false)]
    public Security? Security { get; set; }

    public OrderDirections? OrderDirection { get; set; }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.StopPrice))]
    public Money? StopPrice { get; set; }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Price))]
    public Money? Price { get; set; }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Price))]
    public bool? IsMarket { get; set; }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Volume))]
    public Money? Volume { get; set; }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.OrderFlags))]
    public string? OrderFlags { get; set; }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.EnableTradeOnOneClick),
        Description = nameof(Strings.EnableTradeOnOneClickDescription))]
    public bool TradeOnOneClick { get; set; }

    [Browsable(false)]
    public bool IsOk { get; private set; }

    #region Properties manipulations

    /// <summary>
    /// The true argument makes TypeDescriptor skip this object's own ICustomTypeDescriptor; without
    /// it the lookup would call back into GetProperties here and recurse. Values are read when the
    /// set is queried, so a property assigned later appears only on the next query.
    /// </summary>
    private IEnumerable<PropertyDescriptor> GetProperties() =>
        TypeDescriptor.GetProperties(this, true).OfType<PropertyDescriptor>().Where(x => x.GetValue(this) != null);

    AttributeCollection ICustomTypeDescriptor.GetAttributes() => TypeDescriptor.GetAttributes(this, true);

    /// <summary>
    /// These lookups may return null; MaybeNull tells callers so, and the ! only silences the
    /// nullable warning on the declared return type.
    /// </summary>
    [return: MaybeNull]
    string ICustomTypeDescriptor.GetClassName() => TypeDescriptor.GetClassName(this, true)!;

    [return: MaybeNull]
    string ICustomTypeDescriptor.GetComponentName() => TypeDescriptor.GetComponentName(this, true)!;

    TypeConverter ICustomTypeDescriptor.GetConverter() => TypeDescriptor.GetConverter(this, true);

    EventDescriptor? ICustomTypeDescriptor.GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);

    [return: MaybeNull]
    PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() => TypeDescriptor.GetDefaultProperty(this, true)!;

    [return: MaybeNull]
    object ICustomTypeDescriptor.GetEditor(Type editorBaseType) =>
        TypeDescriptor.GetEditor(this, editorBaseType, true)!;

    EventDescriptorCollection ICustomTypeDescriptor.GetEvents() => TypeDescriptor.GetEvents(this, true);

    EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[]? attributes) =>
        TypeDescriptor.GetEvents(this, attributes, true);

    /// <summary>
    /// Both overloads return the null-filtered set; the second also applies the attribute filter.
    /// </summary>
    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() =>
        new (this.GetProperties().ToArray());

    /// <summary>
    /// A null attribute array means no attribute filtering, which leaves just the null filter.
    /// </summary>
    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[]? attributes) =>
        new (TypeDescriptor.GetProperties(this, attributes, true).OfType<PropertyDescriptor>()
            .Where(x => x.GetValue(this) != null).ToArray());

    /// <summary>
    /// Every descriptor's owner is this instance, so edits made through the grid land on this
    /// object.
    /// </summary>
    object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor? pd) => this;

    #endregion

    #region Commands

    private DelegateCommand? okCommand;

    /// <summary>
    /// Always true, so the OK command is never disabled.
    /// </summary>
    private bool CanOk() => true;

    [Browsable(false)]
    [MethodOptions(Category = nameof(CanOk))]
    private void Ok()
    {
        // IsOk is set before the close so it is already true when code reacting to the window
        // closing reads it.
        this.IsOk = true;
        this.GetService<ICurrentWindowService>().Close();
    }

    [Browsable(false)]
    public DelegateCommand OkCommand => this.okCommand ??= new DelegateCommand(this.Ok, this.CanOk, true);

    #endregion
}
