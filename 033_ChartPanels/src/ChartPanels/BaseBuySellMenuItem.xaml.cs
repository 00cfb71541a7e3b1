/*
 * Implements a toolbar split button that lets the user pick and edit order volumes, with the logic
 * delegated to a VolumeSelectorViewModel3 built in the constructor. Each dependency property's
 * change callback forwards the new value straight into that view model, while popup, tooltip and
 * tab events ask it to refresh or release its state. One SpinEdit, created lazily and shared by
 * every button, is moved into whichever ContentControl the user edits. Its DataContext is switched
 * to that row's VolumeEditorViewModel, whose BeginEdit, CommitEdit and CancelEdit are driven by
 * the double-click, button and Enter/Escape handlers below.
 */
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Validation;
using DevExpress.Xpf.LayoutControl;
using BRARIVIA.Attributes;
using BRARIVIA.Core.Models;
using BRARIVIA.Docking.Converters;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Platform.Settings.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using OBVENO.DataFeedsCore;

namespace ChartPanels
{
    internal sealed partial class VolumeSelectorButton : BarSplitButtonItem
    {
        /// <summary>
        /// A single spinner shared by all instances and created on first use; its Tag records the
        /// ContentControl that currently hosts it.
        /// </summary>
        private static readonly Lazy<SpinEdit> _spinEdit;
        /// <summary>
        /// Static, so it is shared by every button: set by OnEditorClick, consumed by OnClickEditor
        /// and cleared by OnMouseLeave.
        /// </summary>
        private static bool _isLeftDoubleClick;

        /// <summary>
        /// Built before InitializeComponent, since every property-changed callback below
        /// dereferences it.
        /// </summary>
        private readonly VolumeSelectorViewModel3 _viewModel;

        public static RoutedEvent OpenedEvent;
        public static RoutedEvent ClosedEvent;

        public static readonly DependencyProperty VolumeProperty;
        public static readonly DependencyProperty CurrenciesSourceProperty;
        public static readonly DependencyProperty SelectedCurrencyProperty;
        public static readonly DependencyProperty SelectedContractProperty;
        public static readonly DependencyProperty SelectedSecurityProperty;
        public static readonly DependencyProperty HotKeysProperty;
        public static readonly DependencyProperty SelectedIndexProperty;
        public static readonly DependencyProperty IsEditorProperty;
        public static readonly DependencyProperty SettingsProperty;
        public static readonly DependencyProperty UseLocalSettingsProperty;
        public static readonly DependencyProperty EditorProperty;
        public static readonly DependencyProperty IsMenuEnabledProperty;

        static VolumeSelectorButton()
        {
            // The false argument makes the Lazy not thread-safe, so the spinner must be first
            // touched on the UI thread.
            _spinEdit = new(CreateSpinner, false);

            // Direct routing means Opened and Closed are raised only on this element and do not
            // bubble.
            OpenedEvent = EventManager.RegisterRoutedEvent(
                nameof(Opened),
                RoutingStrategy.Direct,
                typeof(RoutedEventHandler),
                typeof(VolumeSelectorButton));

            ClosedEvent = EventManager.RegisterRoutedEvent(
                nameof(Closed),
                RoutingStrategy.Direct,
                typeof(RoutedEventHandler),
                typeof(VolumeSelectorButton));

            // Volume, SelectedCurrency, SelectedIndex, Settings and UseLocalSettings bind two-way
            // by default, so changes made by the control flow back to the bound source.
            VolumeProperty = DependencyProperty.Register(
                nameof(Volume),
                typeof(decimal),
                typeof(VolumeSelectorButton),
                new FrameworkPropertyMetadata(decimal.Zero,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, VolumeChanged));

            CurrenciesSourceProperty = DependencyProperty.Register(
                nameof(CurrenciesSource),
                typeof(IEnumerable<CurrencyInfo>),
                typeof(VolumeSelectorButton),
                new PropertyMetadata(default(IEnumerable<CurrencyInfo>), CurrenciesSourceChanged));

            SelectedCurrencyProperty = DependencyProperty.Register(
                nameof(SelectedCurrency),
                typeof(CurrencyInfo),
                typeof(VolumeSelectorButton),
                new FrameworkPropertyMetadata(default(CurrencyInfo),
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SelectedCurrencyChanged));

            SelectedContractProperty = DependencyProperty.Register(
                nameof(SelectedContract),
                typeof(Contract),
                typeof(VolumeSelectorButton),
                new PropertyMetadata(default(Contract), SelectedContractChanged));

            SelectedSecurityProperty = DependencyProperty.Register(
                nameof(SelectedSecurity),
                typeof(Security),
                typeof(VolumeSelectorButton),
                new PropertyMetadata(default(Security), SelectedSecurityChanged));

            HotKeysProperty = DependencyProperty.Register(
                nameof(HotKeys),
                typeof(IVolumeHotKeys),
                typeof(VolumeSelectorButton),
                new PropertyMetadata(default(IVolumeHotKeys), HotKeysChanged));

            SelectedIndexProperty = DependencyProperty.Register(
                nameof(SelectedIndex),
                typeof(int?),
                typeof(VolumeSelectorButton),
                new FrameworkPropertyMetadata(default(int?),
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SelectedIndexChanged));

            // Attached and inherited, so every element inside the spinner reads IsEditor as true
            // once CreateSpinner sets it.
            IsEditorProperty = DependencyProperty.RegisterAttached(
                "IsEditor",
                typeof(bool),
                typeof(VolumeSelectorButton),
                new FrameworkPropertyMetadata(default(bool),
                    FrameworkPropertyMetadataOptions.Inherits));

            SettingsProperty = DependencyProperty.Register(
                nameof(Settings),
                typeof(VolumeSelectorItemSettings[]),
                typeof(VolumeSelectorButton),
                new FrameworkPropertyMetadata(default(VolumeSelectorItemSettings[]),
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SettingsChanged));

            UseLocalSettingsProperty = DependencyProperty.Register(
                nameof(UseLocalSettings),
                typeof(bool),
                typeof(VolumeSelectorButton),
                new FrameworkPropertyMetadata(default(bool),
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, UseLocalSettingsChanged));

            // Attached property with no change callback; it only stores a BaseEdit on the target
            // object.
            EditorProperty = DependencyProperty.RegisterAttached(
                "Editor",
                typeof(BaseEdit),
                typeof(VolumeSelectorButton),
                new PropertyMetadata(default(BaseEdit)));

            // Defaults to false, and it feeds the IsEnabled multi-binding in the constructor.
            IsMenuEnabledProperty = DependencyProperty.Register(
                nameof(IsMenuEnabled),
                typeof(bool),
                typeof(VolumeSelectorButton),
                new PropertyMetadata(false, null));

            // One class handler covers every BarItemLinkControl in the application;
            // OnToolTipOpening filters for links whose item is this button type.
            EventManager.RegisterClassHandler(typeof(BarItemLinkControl), ToolTipOpeningEvent, new ToolTipEventHandler(OnToolTipOpening));
        }

        public VolumeSelectorButton()
        {
            // Services come from the Resolve extension and go into the view model, which needs
            // this button as its owner.
            var connector = this.Resolve<IDataFeedSession>();
            var settingsService = this.Resolve<VolumeSelectorViewModel2>();
            _viewModel = new VolumeSelectorViewModel3(this, connector, settingsService);

            InitializeComponent();

            // Only the currency tabs use the view model as DataContext; the button's own
            // DataContext is left for the parent and passed on in OnDataContextChanged.
            CurrencyTabs.DataContext = _viewModel;

            SetBinding(ContentProperty, new Binding(nameof(VolumeSelectorViewModel3.Title))
            {
                Source = _viewModel
            });

            // The supertip header shows CurrentVolumeTitle, which OnToolTipOpening refreshes just
            // before the tooltip appears.
            SuperTipHeader.SetBinding(SuperTipItem.ContentProperty, new Binding(nameof(VolumeSelectorViewModel3.CurrentVolumeTitle))
            {
                Source = _viewModel
            });

            // IsEnabled is computed from the view model's IsEnabled and this button's
            // IsMenuEnabled, combined by AllTrueToBooleanConverter; being OneWay, it never writes
            // back to either source.
            SetBinding(IsEnabledProperty, new MultiBinding
            {
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Mode = BindingMode.OneWay,
                Converter = new AllTrueToBooleanConverter(),
                Bindings =
                {
                    new Binding(nameof(VolumeSelectorViewModel3.IsEnabled))
                    {
                        Source = _viewModel,
                        Mode = BindingMode.OneWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    },
                    new Binding(nameof(IsMenuEnabled))
                    {
                        Source = this,
                        Mode = BindingMode.OneWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    }
                }
            });
        }

        public event RoutedEventHandler Opened
        {
            add => AddHandler(OpenedEvent, value);
            remove => RemoveHandler(OpenedEvent, value);
        }

        public event RoutedEventHandler Closed
        {
            add => AddHandler(ClosedEvent, value);
            remove => RemoveHandler(ClosedEvent, value);
        }

        #region Dependency Properties

        #region Volume

        /// <summary>
        /// The boxed decimal unboxes into decimal?, so the view model always receives a value here,
        /// 0 by default.
        /// </summary>
        private static void VolumeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VolumeSelectorButton)d)._viewModel.Volume = e.NewValue as decimal?;
        }

        public decimal Volume
        {
            get => (decimal)GetValue(VolumeProperty);
            set => SetValue(VolumeProperty, value);
        }

        #endregion

        #region CurrenciesSource

        /// <summary>
        /// Hands the enumerable to SetCurrencySource; a null source is passed on as null.
        /// </summary>
        private static void CurrenciesSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VolumeSelectorButton)d)._viewModel.SetCurrencySource(e.NewValue as IEnumerable<CurrencyInfo>);
        }

        public IEnumerable<CurrencyInfo> CurrenciesSource
        {
            get => (IEnumerable<CurrencyInfo>)GetValue(CurrenciesSourceProperty);
            set => SetValue(CurrenciesSourceProperty, value);
        }

        #endregion

        #region SelectedCurrency

        /// <summary>
        /// A null or non-CurrencyInfo value reaches the view model as null.
        /// </summary>
        private static void SelectedCurrencyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VolumeSelectorButton)d)._viewModel.SelectedCurrency = e.NewValue as CurrencyInfo;
        }

        [CanBeNull]
        public CurrencyInfo SelectedCurrency
        {
            get => (CurrencyInfo)GetValue(SelectedCurrencyProperty);
            set => SetValue(SelectedCurrencyProperty, value);
        }

        #endregion

        #region SelectedContract

        private static void SelectedContractChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VolumeSelectorButton)d)._viewModel.SelectedContract = e.NewValue as Contract;
        }

        [CanBeNull]
        public Contract SelectedContract
        {
            get => (Contract)GetValue(SelectedContractProperty);
            set => SetValue(SelectedContractProperty, value);
        }

        #endregion

        #region SelectedSecurity

        private static void SelectedSecurityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VolumeSelectorButton)d)._viewModel.SelectedSecurity = e.NewValue as Security;
        }

        [CanBeNull]
        public Security SelectedSecurity
        {
            get => (Security)GetValue(SelectedSecurityProperty);
            set => SetValue(SelectedSecurityProperty, value);
        }

        #endregion

        #region HotKeys

        private static void HotKeysChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VolumeSelectorButton)d)._viewModel.HotKeysManager = e.NewValue as IVolumeHotKeys;
        }

        public IVolumeHotKeys HotKeys
        {
            get => (IVolumeHotKeys)GetValue(HotKeysProperty);
            set => SetValue(HotKeysProperty, value);
        }

        #endregion

        #region SelectedIndex

        /// <summary>
        /// Null is a valid state here and is forwarded unchanged.
        /// </summary>
        private static void SelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VolumeSelectorButton)d)._viewModel.SelectedIndex = e.NewValue as int?;
        }

        public int? SelectedIndex
        {
            get => (int?)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        #endregion

        #region IsEditor

        /// <summary>
        /// Marks an element as a volume editor; because the property inherits, its descendants read
        /// the same value.
        /// </summary>
        public static void SetIsEditor([NotNull] DependencyObject d, bool value)
        {
            d.SetValue(IsEditorProperty, value);
        }

        public static bool GetIsEditor([NotNull] DependencyObject d)
        {
            return (bool)d.GetValue(IsEditorProperty);
        }

        #endregion

        #region Settings

        /// <summary>
        /// The whole array is replaced in the view model; individual item edits do not trigger this
        /// callback.
        /// </summary>
        private static void SettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VolumeSelectorButton)d)._viewModel.Settings = e.NewValue as VolumeSelectorItemSettings[];
        }

        [CanBeNull] [ItemNotNull]
        public VolumeSelectorItemSettings[] Settings
        {
            get => (VolumeSelectorItemSettings[])GetValue(SettingsProperty);
            set => SetValue(SettingsProperty, value);
        }

        #endregion

        #region UseLocalSettings

        /// <summary>
        /// Cast without a null check, which is fine because the property is a non-nullable bool
        /// with default false.
        /// </summary>
        private static void UseLocalSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VolumeSelectorButton)d)._viewModel.UseLocalSettings = (bool)e.NewValue;
        }

        public bool UseLocalSettings
        {
            get => (bool)GetValue(UseLocalSettingsProperty);
            set => SetValue(UseLocalSettingsProperty, value);
        }

        #endregion

        #region Editor
        /// <summary>
        /// Stores the editor on any DependencyObject; null clears the association.
        /// </summary>
        public static void SetEditor([NotNull] DependencyObject d, [CanBeNull] BaseEdit value)
        {
            d.SetValue(EditorProperty, value);
        }

        [CanBeNull]
        public static BaseEdit GetEditor([NotNull] DependencyObject d)
        {
            return (BaseEdit)d.GetValue(EditorProperty);
        }
        #endregion

        #region IsMenuEnabled

        public bool IsMenuEnabled
        {
            get => (bool)GetValue(IsMenuEnabledProperty);
            set => SetValue(IsMenuEnabledProperty, value);
        }

        #endregion

        #endregion

        /// <summary>
        /// The base call runs first, then the new DataContext, which may be null, becomes the view
        /// model's parent.
        /// </summary>
        protected override void OnDataContextChanged(object oldValue, DependencyPropertyChangedEventArgs e)
        {
            base.OnDataContextChanged(oldValue, e);
            _viewModel.SetParentViewModel(e.NewValue);
        }
        /// <summary>
        /// Marking the click handled keeps it from reaching handlers further along the route.
        /// </summary>
        private void OnCloseBaseClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// The view model releases its volumes before Closed is raised, so listeners see the state
        /// after release.
        /// </summary>
        private void OnPopupClosed(object sender, EventArgs e)
        {
            _viewModel.ReleaseCurrentVolumes();
            RaiseEvent(new RoutedEventArgs(ClosedEvent, this));
        }

        /// <summary>
        /// Volumes are refreshed before Opened is raised, so handlers of Opened see current values.
        /// </summary>
        private void OnPopupOpened(object sender, EventArgs e)
        {
            _viewModel.RefreshCurrentVolumes();
            RaiseEvent(new RoutedEventArgs(OpenedEvent, this));
        }

        /// <summary>
        /// A single static handler for every BarItemLinkControl; links whose item is not this
        /// button type are ignored.
        /// </summary>
        private static void OnToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (sender is BarItemLinkControl { Link.Item: VolumeSelectorButton item })
            {
                item._viewModel.UpdateCurrentVolumeTitle();
            }
        }

        /// <summary>
        /// Writes the tab's currency to the view model directly, not through SelectedCurrency, so
        /// SelectedCurrencyChanged does not run on this path.
        /// </summary>
        private void OnSelectedTabChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            if (e.NewSelectedItem is VolumeSelectorViewModel tabItem)
            {
                _viewModel.SelectedCurrency = tabItem.Currency;
            }
        }

        /// <summary>
        /// Enters edit mode only if OnEditorClick set the flag first and OnMouseLeave did not clear
        /// it; the flag is reset before the sender check, so a single click arms only one attempt.
        /// </summary>
        private void OnClickEditor(object sender, MouseButtonEventArgs e)
        {
            if (!_isLeftDoubleClick)
            {
                return;
            }

            _isLeftDoubleClick = false;

            // The Run's Tag must hold the ContentControl that will host the spinner; any other
            // sender is ignored and the event stays unhandled.
            if (sender is Run { Tag: ContentControl contentControl })
            {
                EditVolumeValue(contentControl);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Arms the flag read by OnClickEditor and handles the event so it goes no further.
        /// </summary>
        private void OnEditorClick(object sender, MouseButtonEventArgs e)
        {
            _isLeftDoubleClick = true;
            e.Handled = true;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            _isLeftDoubleClick = false;
        }

        /// <summary>
        /// Builds the shared spinner once; its bindings have no source and resolve against whatever
        /// DataContext EditVolumeValue assigns.
        /// </summary>
        private static SpinEdit CreateSpinner()
        {
            // The default spin buttons are hidden and replaced by the three custom buttons below;
            // WaitForValidValue keeps an invalid entry in the editor until it is corrected.
            var spinEdit = new SpinEdit
            {
                AllowDefaultButton = false,
                MinWidth = 35,
                MaskUseAsDisplayFormat = true,
                MaskType = MaskType.Numeric,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                InvalidValueBehavior = InvalidValueBehavior.WaitForValidValue,
                Buttons =
                {
                    new ButtonInfo
                    {
                        IsLeft = true,
                        GlyphKind = GlyphKind.Minus
                    },
                    new ButtonInfo
                    {
                        GlyphKind = GlyphKind.Plus
                    },
                    new ButtonInfo
                    {
                        GlyphKind = GlyphKind.Apply
                    }
                }
            };

            // Each button carries the spinner as CommandParameter, which lets the static click
            // handlers find the editor.
            foreach (ButtonInfo button in spinEdit.Buttons)
            {
                button.CommandParameter = spinEdit;
            }

            ((ButtonInfo)spinEdit.Buttons[0]).Click += OnDecreaseButtonClick;
            ((ButtonInfo)spinEdit.Buttons[1]).Click += OnIncreaseButtonClick;
            ((ButtonInfo)spinEdit.Buttons[2]).Click += OnCommandButtonClick;

            SetIsEditor(spinEdit, true);

            // Mask and step size come from the current VolumeEditorViewModel, so they change when
            // the spinner moves to another row.
            spinEdit.SetBinding(TextEdit.MaskProperty, nameof(VolumeEditorViewModel.Mask));

            spinEdit.SetBinding(SpinEdit.IncrementProperty, nameof(VolumeEditorViewModel.SpinEditStepValue));

            // The path "Volume" resolves against the editor's DataContext, the
            // VolumeEditorViewModel, not the button's Volume property; TwoWay with PropertyChanged
            // pushes every keystroke back.
            spinEdit.SetBinding(SpinEdit.ValueProperty, new Binding(nameof(Volume))
            {
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Mode = BindingMode.TwoWay
            });

            spinEdit.PreviewKeyDown += OnEditorPreviewKeyDown;

            return spinEdit;
        }

        /// <summary>
        /// Returns without handling the event if the sender is not a Button carrying a SpinEdit.
        /// </summary>
        private static void OnDecreaseButtonClick(object sender, RoutedEventArgs e)
        {
            SpinEdit spinEdit = ((sender as Button)?.CommandParameter as SpinEdit);

            if (spinEdit == null)
            {
                return;
            }

            // SpinDown steps by the Increment bound from SpinEditStepValue.
            spinEdit.SpinDown();
            e.Handled = true;
        }

        private static void OnIncreaseButtonClick(object sender, RoutedEventArgs e)
        {
            SpinEdit spinEdit = ((sender as Button)?.CommandParameter as SpinEdit);

            if (spinEdit == null)
            {
                return;
            }

            spinEdit.SpinUp();
            e.Handled = true;
        }

        /// <summary>
        /// Commits the edit only when the editor's DataContext is a VolumeEditorViewModel;
        /// otherwise it does nothing.
        /// </summary>
        private static void Close(BaseEdit d)
        {
            if (d.DataContext is not VolumeEditorViewModel viewModel)
            {
                return;
            }

            viewModel.CommitEdit();
        }

        /// <summary>
        /// Moves the shared spinner into the given host and starts editing there.
        /// </summary>
        private void EditVolumeValue(ContentControl d)
        {
            if (d.DataContext is VolumeEditorViewModel viewModel)
            {
                viewModel.BeginEdit();
                // Minimum is the currency's minimum move; without a currency, a crypto contract
                // gets new decimal(1, 0, 0, false, 3) = 1 with scale 3 = 0.001, and any other
                // case, including no contract, gets 1.
                _spinEdit.Value.MinValue =
                    viewModel.Currency?.GetMinMove()
                    ?? (SelectedContract?.IsCrypto() == true ? new decimal(1, 0, 0, false, 3) : decimal.One);
            }

            // A WPF element can have only one parent, so the spinner is first taken out of the
            // host that last held it.
            if (_spinEdit.Value.Tag is ContentControl control)
            {
                control.ClearValue(ContentControl.ContentProperty);
            }

            // The DataContext is switched before the spinner is placed, so its Mask, Increment and
            // Value bindings pick up the new row.
            _spinEdit.Value.DataContext = d.DataContext;
            _spinEdit.Value.Tag = d;
            d.Content = _spinEdit.Value;

            // Focus is queued at Background priority so it runs after the spinner, just set as
            // content, has gone through pending layout.
            Dispatcher.BeginInvoke(() => _ = _spinEdit.Value.Focus(), DispatcherPriority.Background);
        }

        /// <summary>
        /// Expects the sender to be a Button whose CommandParameter is the spinner, as set in
        /// CreateSpinner.
        /// </summary>
        private static void OnCommandButtonClick(object sender, RoutedEventArgs e)
        {
            Close((SpinEdit)((Button)sender).CommandParameter);
            e.Handled = true;
        }

        /// <summary>
        /// Here the CommandParameter is the ContentControl host, not the spinner.
        /// </summary>
        private void OnEditButtonClick(object sender, RoutedEventArgs e)
        {
            var spinEdit = (ContentControl)((Button)sender).CommandParameter;

            EditVolumeValue(spinEdit);
            e.Handled = true;
        }

        /// <summary>
        /// Enter commits and Escape cancels, but only while the view model reports IsEdit; other
        /// keys, and these keys outside edit mode, pass through unhandled.
        /// </summary>
        private static void OnEditorPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var spinEdit = (BaseEdit)sender;

            if (spinEdit.DataContext is not VolumeEditorViewModel viewModel)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Enter:
                    {
                        if (!viewModel.IsEdit)
                        {
                            break;
                        }

                        Close(spinEdit);
                        e.Handled = true;

                        break;
                    }
                case Key.Escape:
                    {
                        if (!viewModel.IsEdit)
                        {
                            break;
                        }

                        viewModel.CancelEdit();
                        e.Handled = true;

                        break;
                    }
            }
        }

        /// <summary>
        /// Cancels opening the menu when the view model holds no currencies, so an empty popup is
        /// never shown.
        /// </summary>
        private void Menu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_viewModel.CurrenciesSource.Count == 0)
            {
                e.Cancel = true;
            }
        }
    }
}
