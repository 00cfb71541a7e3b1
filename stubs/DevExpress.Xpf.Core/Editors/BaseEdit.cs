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

    public class CustomDisplayTextEventArgs : RoutedEventArgs
    {
        public CustomDisplayTextEventArgs(object editValue, string displayText)
        {
            EditValue = editValue;
            DisplayText = displayText;
        }

        public object EditValue { get; }

        public string DisplayText { get; set; }
    }

    public delegate void CustomDisplayTextEventHandler(object sender, CustomDisplayTextEventArgs e);

    public interface IBaseEdit : IInputElement
    {
        object EditValue { get; set; }
        bool IsReadOnly { get; set; }
    }

    public enum InvalidValueBehavior
    {
        Default,
        AllowLeaveEditor,
        WaitForValidValue,
    }

    public enum EditorOptimizationMode
    {
        Disabled,
        Simple,
        Enabled,
    }

    public class BaseEdit : Control, IBaseEdit
    {
        public static readonly DependencyProperty EditValueConverterProperty = DependencyProperty.Register(
            nameof(EditValueConverter), typeof(System.Windows.Data.IValueConverter), typeof(BaseEdit),
            new PropertyMetadata(null, (d, e) => ((BaseEdit)d).EditValueConverterChanged((System.Windows.Data.IValueConverter)e.NewValue)));

        public static readonly DependencyProperty InvalidValueBehaviorProperty = DependencyProperty.Register(
            nameof(InvalidValueBehavior), typeof(InvalidValueBehavior), typeof(BaseEdit), new PropertyMetadata(InvalidValueBehavior.Default));

        private static readonly DependencyPropertyKey DisplayTextPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(DisplayText), typeof(string), typeof(BaseEdit), new PropertyMetadata(null));

        public static readonly DependencyProperty DisplayTextProperty = DisplayTextPropertyKey.DependencyProperty;

        private EditStrategyBase editStrategy;

        public System.Windows.Data.IValueConverter EditValueConverter
        {
            get => (System.Windows.Data.IValueConverter)GetValue(EditValueConverterProperty);
            set => SetValue(EditValueConverterProperty, value);
        }

        public InvalidValueBehavior InvalidValueBehavior
        {
            get => (InvalidValueBehavior)GetValue(InvalidValueBehaviorProperty);
            set => SetValue(InvalidValueBehaviorProperty, value);
        }

        public string DisplayText => (string)GetValue(DisplayTextProperty);

        protected internal EditStrategyBase EditStrategy => editStrategy ??= CreateEditStrategy();

        protected virtual EditStrategyBase CreateEditStrategy() => new EditStrategyBase(this);

        protected virtual void EditValueConverterChanged(System.Windows.Data.IValueConverter converter)
        {
        }

        protected virtual object CoerceEditValue(DependencyObject element, object value)
        {
            return EditStrategy.CoerceEditValue(value);
        }

        protected override void OnMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!e.Handled)
                EditStrategy.OnMouseWheel(e);
        }

        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(
            nameof(EditValue), typeof(object), typeof(BaseEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValueChanged, CoerceEditValueCallback));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(BaseEdit), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowBorderProperty = DependencyProperty.Register(
            nameof(ShowBorder), typeof(bool), typeof(BaseEdit), new PropertyMetadata(true));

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

        public event CustomDisplayTextEventHandler CustomDisplayText;

        public static readonly RoutedEvent ValidateEvent = EventManager.RegisterRoutedEvent(
            nameof(Validate), RoutingStrategy.Direct, typeof(ValidationEventHandler), typeof(BaseEdit));

        public event ValidationEventHandler Validate
        {
            add => AddHandler(ValidateEvent, value);
            remove => RemoveHandler(ValidateEvent, value);
        }

        public bool DoValidate()
        {
            var args = new ValidationEventArgs(ValidateEvent, this, EditValue);
            RaiseEvent(args);
            ValidationError = args.IsValid ? null : new Validation.BaseValidationError(args.ErrorContent, args.ErrorType);
            return args.IsValid;
        }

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

        private static object CoerceEditValueCallback(DependencyObject d, object value)
        {
            var edit = (BaseEdit)d;
            value = edit.CoerceEditValue(d, value);
            var args = new EditValueChangingEventArgs(edit.EditValue, value) { RoutedEvent = EditValueChangingEvent };
            edit.RaiseEvent(args);
            return args.IsCancel ? edit.EditValue : args.NewValue;
        }

        /// <summary>
        /// Any CustomDisplayText handler's DisplayText is used as it stands, because this stub's
        /// event args have no Handled flag. In DevExpress a handler must set e.Handled to true for
        /// its text to be used. With no handler, DisplayText is Convert.ToString of the new value,
        /// which is an empty string for null.
        /// </summary>
        private static void OnEditValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var edit = (BaseEdit)d;
            var display = new CustomDisplayTextEventArgs(e.NewValue, Convert.ToString(e.NewValue));
            edit.CustomDisplayText?.Invoke(edit, display);
            edit.SetValue(DisplayTextPropertyKey, display.DisplayText);
            edit.OnEditValueChanged(e.OldValue, e.NewValue);
            edit.DoValidate();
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
        TimeSpan,
    }

    public class TextEditBase : BaseEdit
    {
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register(
            nameof(MaxLength), typeof(int), typeof(TextEditBase), new PropertyMetadata(0));

        public static readonly DependencyProperty SelectAllOnGotFocusProperty = DependencyProperty.Register(
            nameof(SelectAllOnGotFocus), typeof(bool), typeof(TextEditBase), new PropertyMetadata(true));

        public static readonly DependencyProperty SelectAllOnMouseUpProperty = DependencyProperty.Register(
            nameof(SelectAllOnMouseUp), typeof(bool), typeof(TextEditBase), new PropertyMetadata(false));

        public void SelectAll()
        {
            (GetTemplateChild("PART_Editor") as TextBox)?.SelectAll();
        }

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

        public System.Globalization.CultureInfo MaskCulture { get; set; }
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

        public ButtonInfoCollection Buttons { get; } = new ButtonInfoCollection();

        public event RoutedEventHandler DefaultButtonClick;

        protected void OnDefaultButtonClick() => DefaultButtonClick?.Invoke(this, new RoutedEventArgs());
    }

    public enum GlyphKind
    {
        None,
        User,
        Apply,
        Minus,
        Plus,
    }

    public abstract class ButtonInfoBase : FrameworkContentElement
    {
        public static readonly DependencyProperty IsLeftProperty = DependencyProperty.Register(
            nameof(IsLeft), typeof(bool), typeof(ButtonInfoBase), new PropertyMetadata(false));

        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register(
            nameof(Visibility), typeof(Visibility), typeof(ButtonInfoBase), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register(
            nameof(Template), typeof(DataTemplate), typeof(ButtonInfoBase), new PropertyMetadata(null));

        public bool IsLeft
        {
            get => (bool)GetValue(IsLeftProperty);
            set => SetValue(IsLeftProperty, value);
        }

        public Visibility Visibility
        {
            get => (Visibility)GetValue(VisibilityProperty);
            set => SetValue(VisibilityProperty, value);
        }

        public DataTemplate Template
        {
            get => (DataTemplate)GetValue(TemplateProperty);
            set => SetValue(TemplateProperty, value);
        }
    }

    public class ButtonInfo : ButtonInfoBase
    {
        public static readonly DependencyProperty GlyphKindProperty = DependencyProperty.Register(
            nameof(GlyphKind), typeof(GlyphKind), typeof(ButtonInfo), new PropertyMetadata(GlyphKind.User));

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            nameof(Command), typeof(System.Windows.Input.ICommand), typeof(ButtonInfo), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            nameof(CommandParameter), typeof(object), typeof(ButtonInfo), new PropertyMetadata(null));

        public event RoutedEventHandler Click;

        public GlyphKind GlyphKind
        {
            get => (GlyphKind)GetValue(GlyphKindProperty);
            set => SetValue(GlyphKindProperty, value);
        }

        public System.Windows.Input.ICommand Command
        {
            get => (System.Windows.Input.ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public void RaiseClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }
    }

    public class ButtonInfoCollection : System.Collections.ObjectModel.ObservableCollection<ButtonInfoBase>
    {
    }

    public enum PopupCloseMode
    {
        Normal,
        Cancel,
    }

    public class EditStrategyBase
    {
        public EditStrategyBase(BaseEdit editor)
        {
            Editor = editor;
        }

        protected BaseEdit Editor { get; }

        public virtual void OnMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
        {
        }

        public virtual object CoerceEditValue(object value)
        {
            return value;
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
            if (args.Cancel)
                return;
            BeforePopupOpened();
            IsPopupOpen = true;
        }

        public void ClosePopup() => ClosePopup(PopupCloseMode.Normal);

        /// <summary>
        /// The mode is ignored in this stub, so Normal and Cancel both only set IsPopupOpen to
        /// false. In DevExpress, Cancel closes the popup without applying the value picked in it.
        /// </summary>
        public void ClosePopup(PopupCloseMode mode) => IsPopupOpen = false;

        protected System.Windows.Controls.Primitives.Popup Popup { get; } = new System.Windows.Controls.Primitives.Popup();

        protected virtual void BeforePopupOpened()
        {
        }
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
            nameof(SelectedItem), typeof(object), typeof(ListBoxEdit), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((ListBoxEdit)d).RaiseEvent(new RoutedEventArgs(SelectedIndexChangedEvent, d))));

        public static readonly RoutedEvent SelectedIndexChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(SelectedIndexChanged), RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(ListBoxEdit));

        /// <summary>
        /// Raised each time the selected item changes.
        /// </summary>
        public event RoutedEventHandler SelectedIndexChanged
        {
            add => AddHandler(SelectedIndexChangedEvent, value);
            remove => RemoveHandler(SelectedIndexChangedEvent, value);
        }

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

        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            nameof(Content), typeof(object), typeof(CheckEdit), new PropertyMetadata(null));

        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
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

    public class SpinEdit : ButtonEdit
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

        public void SpinUp() => Value = Clamp(Value + Increment);

        public void Minimize()
        {
            if (MinValue.HasValue)
                Value = MinValue.Value;
        }

        public void Maximize()
        {
            if (MaxValue.HasValue)
                Value = MaxValue.Value;
        }

        public void SpinDown() => Value = Clamp(Value - Increment);

        private decimal Clamp(decimal value)
        {
            if (MinValue.HasValue && value < MinValue.Value)
                return MinValue.Value;
            if (MaxValue.HasValue && value > MaxValue.Value)
                return MaxValue.Value;
            return value;
        }
    }

    public class PopupCalcEdit : PopupBaseEdit
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(decimal), typeof(PopupCalcEdit), new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty PrecisionProperty = DependencyProperty.Register(
            nameof(Precision), typeof(int), typeof(PopupCalcEdit), new PropertyMetadata(6));

        public decimal Value
        {
            get => (decimal)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public int Precision
        {
            get => (int)GetValue(PrecisionProperty);
            set => SetValue(PrecisionProperty, value);
        }

        protected override EditStrategyBase CreateEditStrategy() => new EditStrategy.CalcEditStrategy(this);

        // The popup's calculator, bound to the edit's value.
        private readonly Calculator calculator;

        public PopupCalcEdit()
        {
            calculator = new Calculator();
            calculator.SetBinding(Calculator.ValueProperty, new System.Windows.Data.Binding(nameof(Value)) { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });
        }
    }

    /// <summary>The calculator a calc edit shows in its popup: the value it holds.</summary>
    public class Calculator : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(decimal), typeof(Calculator), new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public decimal Value
        {
            get => (decimal)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
    }

    public abstract class CalculatorStrategyBase
    {
        protected CalculatorStrategyBase()
        {
        }

        protected CalculatorStrategyBase(CalculatorViewBase view)
        {
            View = view;
        }

        public CalculatorViewBase View { get; internal set; }

        public virtual void ProcessButtonClick(object button)
        {
        }
    }

    public class CalculatorStandardStrategy : CalculatorStrategyBase
    {
        public CalculatorStandardStrategy()
        {
        }

        public CalculatorStandardStrategy(CalculatorViewBase view)
            : base(view)
        {
        }
    }

    public abstract class CalculatorViewBase : Control
    {
        public static readonly DependencyProperty PrecisionProperty = DependencyProperty.Register(
            nameof(Precision), typeof(int), typeof(CalculatorViewBase), new PropertyMetadata(6));

        private CalculatorStrategyBase strategy;

        public int Precision
        {
            get => (int)GetValue(PrecisionProperty);
            set => SetValue(PrecisionProperty, value);
        }

        protected CalculatorStrategyBase Strategy
        {
            get
            {
                if (strategy == null)
                {
                    strategy = CreateStrategy();
                    strategy.View ??= this;
                }
                return strategy;
            }
        }

        protected abstract CalculatorStrategyBase CreateStrategy();
    }

    public class CalculatorStandardView : CalculatorViewBase
    {
        public enum ButtonType
        {
            Dot,
        }

        protected override CalculatorStrategyBase CreateStrategy() => new CalculatorStandardStrategy(this);
    }

    public class PopupCalcEditCalculator : Control
    {
        public PopupCalcEdit OwnerEdit { get; set; }

        private CalculatorViewBase view;

        public CalculatorViewBase View => view ??= CreateView();

        protected virtual CalculatorViewBase CreateView() => new CalculatorStandardView();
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

    public class BaseEditStyleSettings : Freezable
    {
        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public class ProgressBarStyleSettings : BaseEditStyleSettings
    {
    }

    public class ProgressBarMarqueeStyleSettings : ProgressBarStyleSettings
    {
        public static readonly DependencyProperty AccelerateRatioProperty = DependencyProperty.Register(
            nameof(AccelerateRatio), typeof(double), typeof(ProgressBarMarqueeStyleSettings), new PropertyMetadata(1d));

        public double AccelerateRatio
        {
            get => (double)GetValue(AccelerateRatioProperty);
            set => SetValue(AccelerateRatioProperty, value);
        }
    }

    public class ProgressBarEdit : RangeBaseEdit
    {
        public static readonly DependencyProperty StyleSettingsProperty = DependencyProperty.Register(
            nameof(StyleSettings), typeof(BaseEditStyleSettings), typeof(ProgressBarEdit), new PropertyMetadata(null));

        public BaseEditStyleSettings StyleSettings
        {
            get => (BaseEditStyleSettings)GetValue(StyleSettingsProperty);
            set => SetValue(StyleSettingsProperty, value);
        }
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

    public class PasswordBoxEdit : TextEditBase
    {
    }

    public class SearchControl : Control
    {
        public static readonly DependencyProperty SearchTextPostDelayProperty = DependencyProperty.Register(
            nameof(SearchTextPostDelay), typeof(int), typeof(SearchControl), new PropertyMetadata(0));

        public static readonly DependencyProperty PostModeProperty = DependencyProperty.Register(
            nameof(PostMode), typeof(PostMode?), typeof(SearchControl), new PropertyMetadata(null));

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

        /// <summary>
        /// Returns the raw values of the enum, or an empty array when EnumType is null.
        /// DevExpress's extension instead yields member-info objects that carry each member's
        /// display name and description, so item templates written against the real extension will
        /// not find those members here.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return EnumType == null ? Array.Empty<object>() : Enum.GetValues(EnumType);
        }
    }
}

namespace DevExpress.Xpf.Editors.Settings
{
    using DevExpress.Xpf.Editors;

    public interface IDefaultEditorViewInfo
    {
    }

    public class BaseEditSettings : Freezable
    {
        protected IBaseEdit Editor { get; private set; }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());

        protected virtual BaseEdit CreateEditorInstance() => new TextEdit();

        /// <summary>
        /// All three arguments are ignored in this stub, and every call builds a fresh editor from
        /// CreateEditorInstance. In DevExpress, passing true for assignEditorSettings copies these
        /// settings onto the new editor. Here only ComboBoxEditSettings passes any values, and it
        /// copies ItemsSource, DisplayMember and ValueMember once, at creation.
        /// </summary>
        public virtual IBaseEdit CreateEditor(bool assignEditorSettings, IDefaultEditorViewInfo defaultViewInfo, EditorOptimizationMode optimizationMode)
        {
            Editor = CreateEditorInstance();
            return Editor;
        }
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
        protected override BaseEdit CreateEditorInstance() => new ComboBoxEdit { ItemsSource = ItemsSource, DisplayMember = DisplayMember, ValueMember = ValueMember };

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(object), typeof(ComboBoxEditSettings), new PropertyMetadata(null));

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
    }
}

namespace DevExpress.Xpf.Editors.EditStrategy
{
    public class CalcEditStrategy : EditStrategyBase
    {
        public CalcEditStrategy(PopupCalcEdit editor)
            : base(editor)
        {
        }
    }
}

namespace DevExpress.Xpf.Editors.Flyout
{
    public enum FlyoutPlacement
    {
        Left,
        Top,
        Right,
        Bottom,
    }

    public class FlyoutSettings : Freezable
    {
        public static readonly DependencyProperty PlacementProperty = DependencyProperty.Register(
            nameof(Placement), typeof(FlyoutPlacement), typeof(FlyoutSettings), new PropertyMetadata(FlyoutPlacement.Top));

        public static readonly DependencyProperty IndicatorHorizontalAlignmentProperty = DependencyProperty.Register(
            nameof(IndicatorHorizontalAlignment), typeof(HorizontalAlignment), typeof(FlyoutSettings), new PropertyMetadata(HorizontalAlignment.Center));

        public FlyoutPlacement Placement
        {
            get => (FlyoutPlacement)GetValue(PlacementProperty);
            set => SetValue(PlacementProperty, value);
        }

        public static readonly DependencyProperty IndicatorVerticalAlignmentProperty = DependencyProperty.Register(
            nameof(IndicatorVerticalAlignment), typeof(VerticalAlignment), typeof(FlyoutSettings), new PropertyMetadata(VerticalAlignment.Center));

        public VerticalAlignment IndicatorVerticalAlignment
        {
            get => (VerticalAlignment)GetValue(IndicatorVerticalAlignmentProperty);
            set => SetValue(IndicatorVerticalAlignmentProperty, value);
        }

        public HorizontalAlignment IndicatorHorizontalAlignment
        {
            get => (HorizontalAlignment)GetValue(IndicatorHorizontalAlignmentProperty);
            set => SetValue(IndicatorHorizontalAlignmentProperty, value);
        }

        protected override Freezable CreateInstanceCore() => new FlyoutSettings();
    }

    public class FlyoutControl : ContentControl
    {
        public static readonly DependencyProperty SettingsProperty = DependencyProperty.Register(
            nameof(Settings), typeof(FlyoutSettings), typeof(FlyoutControl), new PropertyMetadata(null));

        public FlyoutSettings Settings
        {
            get => (FlyoutSettings)GetValue(SettingsProperty);
            set => SetValue(SettingsProperty, value);
        }

        protected virtual void OnOpened(EventArgs e)
        {
        }

        protected virtual void OnClosed(EventArgs e)
        {
        }

        public bool ActualIsOpen => IsOpen && IsVisible;

        /// <summary>
        /// Only invalidates this control's arrange pass, and UpdateLocation does the same.
        /// DevExpress's flyout recomputes its popup's position against PlacementTarget and
        /// Settings.Placement.
        /// </summary>
        public void UpdatePopupPlacement()
        {
            InvalidateArrange();
        }

        public void UpdateLocation() => UpdatePopupPlacement();

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(FlyoutControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenChanged));

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var flyout = (FlyoutControl)d;
            if ((bool)e.NewValue)
            {
                flyout.OnOpened(EventArgs.Empty);
                flyout.Opened?.Invoke(flyout, EventArgs.Empty);
            }
            else
            {
                flyout.OnClosed(EventArgs.Empty);
                flyout.Closed?.Invoke(flyout, EventArgs.Empty);
            }
        }

        public event EventHandler Opened;

        public event EventHandler Closed;

        public static readonly DependencyProperty StaysOpenProperty = DependencyProperty.Register(
            nameof(StaysOpen), typeof(bool), typeof(FlyoutControl), new PropertyMetadata(false));

        public bool StaysOpen
        {
            get => (bool)GetValue(StaysOpenProperty);
            set => SetValue(StaysOpenProperty, value);
        }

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
