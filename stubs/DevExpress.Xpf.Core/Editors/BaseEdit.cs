// Stand-in for DevExpress.Xpf.Editors (DevExpress WPF editors): each editor derives from the nearest WPF class, keeps
// its EditValue in a dependency property and raises EditValueChanging and EditValueChanged when it changes.
using System;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public EditValueChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }

        public object NewValue { get; }
    }

    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

    public class EditValueChangingEventArgs : RoutedEventArgs
    {
        public EditValueChangingEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }

        public object NewValue { get; set; }

        public bool IsCancel { get; set; }
    }

    public delegate void EditValueChangingEventHandler(object sender, EditValueChangingEventArgs e);

    public class BaseEdit : Control
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            nameof(EditValue), typeof(object), typeof(BaseEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValueChanged, CoerceEditValue));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(BaseEdit), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowBorderProperty = DependencyProperty.Register(
            nameof(ShowBorder), typeof(bool), typeof(BaseEdit), new PropertyMetadata(true));

        public static readonly DependencyProperty DisplayFormatStringProperty = DependencyProperty.Register(
            nameof(DisplayFormatString), typeof(string), typeof(BaseEdit), new PropertyMetadata(null));

        public static readonly DependencyProperty ValidationErrorProperty = DependencyProperty.Register(
            nameof(ValidationError), typeof(Validation.BaseValidationError), typeof(BaseEdit), new PropertyMetadata(null));

        public static readonly DependencyProperty NullTextProperty = DependencyProperty.Register(
            nameof(NullText), typeof(string), typeof(BaseEdit), new PropertyMetadata(null));

        public static readonly DependencyProperty EditValuePostDelayProperty = DependencyProperty.Register(
            nameof(EditValuePostDelay), typeof(int), typeof(BaseEdit), new PropertyMetadata(0));

        public static readonly DependencyProperty EditValuePostModeProperty = DependencyProperty.Register(
            nameof(EditValuePostMode), typeof(PostMode), typeof(BaseEdit), new PropertyMetadata(PostMode.Immediate));

        public static readonly DependencyProperty EditModeProperty = DependencyProperty.Register(
            nameof(EditMode), typeof(EditMode), typeof(BaseEdit), new PropertyMetadata(EditMode.Standalone));

        public static readonly RoutedEvent EditValueChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(EditValueChanged), RoutingStrategy.Direct, typeof(EditValueChangedEventHandler), typeof(BaseEdit));

        public static readonly RoutedEvent EditValueChangingEvent = EventManager.RegisterRoutedEvent(
            nameof(EditValueChanging), RoutingStrategy.Direct, typeof(EditValueChangingEventHandler), typeof(BaseEdit));

        public event EditValueChangedEventHandler EditValueChanged
        {
            add => AddHandler(EditValueChangedEvent, value);
            remove => RemoveHandler(EditValueChangedEvent, value);
        }

        public event EditValueChangingEventHandler EditValueChanging
        {
            add => AddHandler(EditValueChangingEvent, value);
            remove => RemoveHandler(EditValueChangingEvent, value);
        }

        public object EditValue
        {
            get => GetValue(EditValueProperty);
            set => SetValue(EditValueProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public Validation.BaseValidationError ValidationError
        {
            get => (Validation.BaseValidationError)GetValue(ValidationErrorProperty);
            internal set => SetValue(ValidationErrorProperty, value);
        }

        public string NullText
        {
            get => (string)GetValue(NullTextProperty);
            set => SetValue(NullTextProperty, value);
        }

        public int EditValuePostDelay
        {
            get => (int)GetValue(EditValuePostDelayProperty);
            set => SetValue(EditValuePostDelayProperty, value);
        }

        public PostMode EditValuePostMode
        {
            get => (PostMode)GetValue(EditValuePostModeProperty);
            set => SetValue(EditValuePostModeProperty, value);
        }

        public EditMode EditMode
        {
            get => (EditMode)GetValue(EditModeProperty);
            set => SetValue(EditModeProperty, value);
        }

        public bool ShowBorder
        {
            get => (bool)GetValue(ShowBorderProperty);
            set => SetValue(ShowBorderProperty, value);
        }

        public string DisplayFormatString
        {
            get => (string)GetValue(DisplayFormatStringProperty);
            set => SetValue(DisplayFormatStringProperty, value);
        }

        private static object CoerceEditValue(DependencyObject d, object value)
        {
            var edit = (BaseEdit)d;
            var args = new EditValueChangingEventArgs(edit.EditValue, value) { RoutedEvent = EditValueChangingEvent };
            edit.RaiseEvent(args);
            return args.IsCancel ? edit.EditValue : args.NewValue;
        }

        private static void OnEditValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var edit = (BaseEdit)d;
            edit.OnEditValueChanged(e.OldValue, e.NewValue);
            edit.RaiseEvent(new EditValueChangedEventArgs(e.OldValue, e.NewValue) { RoutedEvent = EditValueChangedEvent });
        }

        protected virtual void OnEditValueChanged(object oldValue, object newValue)
        {
        }
    }

    public enum EditMode
    {
        Standalone,
        InplaceInactive,
        InplaceActive,
    }

    public enum MaskType
    {
        None,
        DateTime,
        DateTimeAdvancingCaret,
        Numeric,
        RegEx,
        Regular,
        Simple,
    }

    public class TextEditBase : BaseEdit
    {
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register(
            nameof(MaxLength), typeof(int), typeof(TextEditBase), new PropertyMetadata(0));

        public static readonly DependencyProperty SelectAllOnGotFocusProperty = DependencyProperty.Register(
            nameof(SelectAllOnGotFocus), typeof(bool), typeof(TextEditBase), new PropertyMetadata(true));

        public static readonly DependencyProperty SelectAllOnMouseUpProperty = DependencyProperty.Register(
            nameof(SelectAllOnMouseUp), typeof(bool), typeof(TextEditBase), new PropertyMetadata(false));

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        public bool SelectAllOnGotFocus
        {
            get => (bool)GetValue(SelectAllOnGotFocusProperty);
            set => SetValue(SelectAllOnGotFocusProperty, value);
        }

        public bool SelectAllOnMouseUp
        {
            get => (bool)GetValue(SelectAllOnMouseUpProperty);
            set => SetValue(SelectAllOnMouseUpProperty, value);
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(TextEditBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }

    public class TextEdit : TextEditBase
    {
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register(
            nameof(Mask), typeof(string), typeof(TextEdit), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty MaskTypeProperty = DependencyProperty.Register(
            nameof(MaskType), typeof(MaskType), typeof(TextEdit), new PropertyMetadata(MaskType.None));

        public static readonly DependencyProperty MaskUseAsDisplayFormatProperty = DependencyProperty.Register(
            nameof(MaskUseAsDisplayFormat), typeof(bool), typeof(TextEdit), new PropertyMetadata(false));

        public string Mask
        {
            get => (string)GetValue(MaskProperty);
            set => SetValue(MaskProperty, value);
        }

        public MaskType MaskType
        {
            get => (MaskType)GetValue(MaskTypeProperty);
            set => SetValue(MaskTypeProperty, value);
        }

        public bool MaskUseAsDisplayFormat
        {
            get => (bool)GetValue(MaskUseAsDisplayFormatProperty);
            set => SetValue(MaskUseAsDisplayFormatProperty, value);
        }
    }

    public class ButtonEdit : TextEdit
    {
        public static readonly DependencyProperty AllowDefaultButtonProperty = DependencyProperty.Register(
            nameof(AllowDefaultButton), typeof(bool?), typeof(ButtonEdit), new PropertyMetadata(null));

        public bool? AllowDefaultButton
        {
            get => (bool?)GetValue(AllowDefaultButtonProperty);
            set => SetValue(AllowDefaultButtonProperty, value);
        }
    }

    public class PopupBaseEdit : ButtonEdit
    {
        public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register(
            nameof(IsPopupOpen), typeof(bool), typeof(PopupBaseEdit), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public event OpenPopupEventHandler PopupOpening;

        public bool IsPopupOpen
        {
            get => (bool)GetValue(IsPopupOpenProperty);
            set => SetValue(IsPopupOpenProperty, value);
        }

        public void ShowPopup()
        {
            var args = new OpenPopupEventArgs();
            PopupOpening?.Invoke(this, args);
            if (!args.Cancel)
                IsPopupOpen = true;
        }

        public void ClosePopup() => IsPopupOpen = false;
    }

    public class OpenPopupEventArgs : System.ComponentModel.CancelEventArgs
    {
    }

    public delegate void OpenPopupEventHandler(object sender, OpenPopupEventArgs e);

    public class LookUpEditBase : PopupBaseEdit
    {
        public static readonly DependencyProperty IsTextEditableProperty = DependencyProperty.Register(
            nameof(IsTextEditable), typeof(bool?), typeof(LookUpEditBase), new PropertyMetadata(null));

        public static readonly DependencyProperty AutoCompleteProperty = DependencyProperty.Register(
            nameof(AutoComplete), typeof(bool), typeof(LookUpEditBase), new PropertyMetadata(false));

        public static readonly DependencyProperty ImmediatePopupProperty = DependencyProperty.Register(
            nameof(ImmediatePopup), typeof(bool), typeof(LookUpEditBase), new PropertyMetadata(false));

        public bool? IsTextEditable
        {
            get => (bool?)GetValue(IsTextEditableProperty);
            set => SetValue(IsTextEditableProperty, value);
        }

        public bool AutoComplete
        {
            get => (bool)GetValue(AutoCompleteProperty);
            set => SetValue(AutoCompleteProperty, value);
        }

        public bool ImmediatePopup
        {
            get => (bool)GetValue(ImmediatePopupProperty);
            set => SetValue(ImmediatePopupProperty, value);
        }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(object), typeof(LookUpEditBase), new PropertyMetadata(null));

        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(LookUpEditBase), new PropertyMetadata(null));

        public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register(
            nameof(ItemContainerStyle), typeof(Style), typeof(LookUpEditBase), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            nameof(SelectedItem), typeof(object), typeof(LookUpEditBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(
            nameof(SelectedIndex), typeof(int), typeof(LookUpEditBase), new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty DisplayMemberProperty = DependencyProperty.Register(
            nameof(DisplayMember), typeof(string), typeof(LookUpEditBase), new PropertyMetadata(null));

        public static readonly DependencyProperty ValueMemberProperty = DependencyProperty.Register(
            nameof(ValueMember), typeof(string), typeof(LookUpEditBase), new PropertyMetadata(null));

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public Style ItemContainerStyle
        {
            get => (Style)GetValue(ItemContainerStyleProperty);
            set => SetValue(ItemContainerStyleProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public string DisplayMember
        {
            get => (string)GetValue(DisplayMemberProperty);
            set => SetValue(DisplayMemberProperty, value);
        }

        public string ValueMember
        {
            get => (string)GetValue(ValueMemberProperty);
            set => SetValue(ValueMemberProperty, value);
        }
    }

    public class ComboBoxEdit : LookUpEditBase
    {
    }

    public class ComboBoxEditItem : ListBoxItem
    {
    }

    public class ListBoxEdit : BaseEdit
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(object), typeof(ListBoxEdit), new PropertyMetadata(null));

        public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register(
            nameof(ItemContainerStyle), typeof(Style), typeof(ListBoxEdit), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            nameof(SelectedItem), typeof(object), typeof(ListBoxEdit), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public Style ItemContainerStyle
        {
            get => (Style)GetValue(ItemContainerStyleProperty);
            set => SetValue(ItemContainerStyleProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }
    }

    public class ListBoxEditItem : ListBoxItem
    {
    }

    public class CheckEdit : BaseEdit
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            nameof(IsChecked), typeof(bool?), typeof(CheckEdit), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool? IsChecked
        {
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }
    }

    public class DateEdit : PopupBaseEdit
    {
        public static readonly DependencyProperty DateTimeProperty = DependencyProperty.Register(
            nameof(DateTime), typeof(DateTime), typeof(DateEdit), new FrameworkPropertyMetadata(default(DateTime), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public DateTime DateTime
        {
            get => (DateTime)GetValue(DateTimeProperty);
            set => SetValue(DateTimeProperty, value);
        }
    }

    public class SpinEdit : TextEdit
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(decimal), typeof(SpinEdit), new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            nameof(MinValue), typeof(decimal?), typeof(SpinEdit), new PropertyMetadata(null));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            nameof(MaxValue), typeof(decimal?), typeof(SpinEdit), new PropertyMetadata(null));

        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            nameof(Increment), typeof(decimal), typeof(SpinEdit), new PropertyMetadata(1m));

        public decimal Value
        {
            get => (decimal)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public decimal? MinValue
        {
            get => (decimal?)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        public decimal? MaxValue
        {
            get => (decimal?)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        public decimal Increment
        {
            get => (decimal)GetValue(IncrementProperty);
            set => SetValue(IncrementProperty, value);
        }
    }

    public class RangeBaseEdit : BaseEdit
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double), typeof(RangeBaseEdit), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(double), typeof(RangeBaseEdit), new PropertyMetadata(0d));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(double), typeof(RangeBaseEdit), new PropertyMetadata(100d));

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }
    }

    public class TrackBarEdit : RangeBaseEdit
    {
    }

    public class ProgressBarEdit : RangeBaseEdit
    {
    }

    public class PopupColorEdit : PopupBaseEdit
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            nameof(Color), typeof(System.Windows.Media.Color), typeof(PopupColorEdit),
            new FrameworkPropertyMetadata(default(System.Windows.Media.Color), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public System.Windows.Media.Color Color
        {
            get => (System.Windows.Media.Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }
    }

    public class PasswordBoxEdit : TextEdit
    {
    }

    public class SearchControl : Control
    {
        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register(
            nameof(SearchText), typeof(string), typeof(SearchControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty FilterCriteriaProperty = DependencyProperty.Register(
            "FilterCriteria", typeof(object), typeof(SearchControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty FilterControlProperty = DependencyProperty.Register(
            nameof(FilterControl), typeof(object), typeof(SearchControl), new PropertyMetadata(null));

        public static readonly DependencyProperty SearchTextPostDelayProperty = DependencyProperty.Register(
            nameof(SearchTextPostDelay), typeof(int), typeof(SearchControl), new PropertyMetadata(0));

        public static readonly DependencyProperty PostModeProperty = DependencyProperty.Register(
            nameof(PostMode), typeof(PostMode?), typeof(SearchControl), new PropertyMetadata(null));

        public string SearchText
        {
            get => (string)GetValue(SearchTextProperty);
            set => SetValue(SearchTextProperty, value);
        }

        public object FilterControl
        {
            get => GetValue(FilterControlProperty);
            set => SetValue(FilterControlProperty, value);
        }

        public int SearchTextPostDelay
        {
            get => (int)GetValue(SearchTextPostDelayProperty);
            set => SetValue(SearchTextPostDelayProperty, value);
        }

        public PostMode? PostMode
        {
            get => (PostMode?)GetValue(PostModeProperty);
            set => SetValue(PostModeProperty, value);
        }
    }

    public enum PostMode
    {
        Immediate,
        Delayed,
    }

    public class EnumItemsSourceExtension : System.Windows.Markup.MarkupExtension
    {
        public Type EnumType { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return EnumType == null ? Array.Empty<object>() : Enum.GetValues(EnumType);
        }
    }
}

namespace DevExpress.Xpf.Editors.Settings
{
    using DevExpress.Xpf.Editors;

    public class BaseEditSettings : Freezable
    {
        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public class TextEditSettings : BaseEditSettings
    {
    }

    public class LookUpEditSettingsBase : TextEditSettings
    {
        public static readonly DependencyProperty DisplayMemberProperty = DependencyProperty.Register(
            nameof(DisplayMember), typeof(string), typeof(LookUpEditSettingsBase), new PropertyMetadata(null));

        public static readonly DependencyProperty ValueMemberProperty = DependencyProperty.Register(
            nameof(ValueMember), typeof(string), typeof(LookUpEditSettingsBase), new PropertyMetadata(null));

        public static readonly DependencyProperty IsTextEditableProperty = DependencyProperty.Register(
            nameof(IsTextEditable), typeof(bool?), typeof(LookUpEditSettingsBase), new PropertyMetadata(null));

        public string DisplayMember
        {
            get => (string)GetValue(DisplayMemberProperty);
            set => SetValue(DisplayMemberProperty, value);
        }

        public string ValueMember
        {
            get => (string)GetValue(ValueMemberProperty);
            set => SetValue(ValueMemberProperty, value);
        }

        public bool? IsTextEditable
        {
            get => (bool?)GetValue(IsTextEditableProperty);
            set => SetValue(IsTextEditableProperty, value);
        }
    }

    public class ComboBoxEditSettings : LookUpEditSettingsBase
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(object), typeof(ComboBoxEditSettings), new PropertyMetadata(null));

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
    }
}

namespace DevExpress.Xpf.Editors.Flyout
{
    public class FlyoutControl : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(FlyoutControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty PlacementTargetProperty = DependencyProperty.Register(
            nameof(PlacementTarget), typeof(UIElement), typeof(FlyoutControl), new PropertyMetadata(null));

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public UIElement PlacementTarget
        {
            get => (UIElement)GetValue(PlacementTargetProperty);
            set => SetValue(PlacementTargetProperty, value);
        }
    }
}
