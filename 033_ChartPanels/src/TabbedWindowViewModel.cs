/*
 * The view model for a two-tab time zone settings window. The second tab is built on the first tab
 * plus local data. When the security provider reports loaded data, the timer is restarted, and its
 * tick reloads every tab in parallel. ApplyCommand holds the async handler that applies every
 * changed tab and then closes the window; CloseCommand holds the other delegate command.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;

using ChartPanels;

using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;

using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;

using Utils.Common.Logging;

using EventArgs = System.EventArgs;

internal sealed partial class TabbedWindowViewModel : ChildWindowViewModelBase
{
	private readonly DispatcherTimer _timer;
	private TimeZoneItemsViewModel _selectedTab;
	/// <summary>
	/// This is the delay between a security-loaded notification and the reload.
	/// </summary>
	private readonly TimeSpan _windowStatusTimerInterval = TimeSpan.FromMilliseconds(500);
	private readonly TimeZoneItemsViewModel[] _tabsSource;
	private bool _isVisible;
	private readonly IDelegateCommand _closeCommand;
	private readonly ICommand _applyCommand;

	/// <exception cref="ArgumentNullException"></exception>
	public TabbedWindowViewModel(TimeZoneSettingsLoader provider, TimeZoneSettingsViewModel2 localData, ISecurityProvider securityProvider)
	{
		if (provider == null)
			throw new ArgumentNullException(nameof(provider));
		if (localData == null)
			throw new ArgumentNullException(nameof(localData));
		if (securityProvider == null)
			throw new ArgumentNullException(nameof(securityProvider));

		var tab1 = new NotifyingBase(provider).SetParentViewModel(this);

		_tabsSource = new TimeZoneItemsViewModel[]
		{
			tab1,
			new ExchangeTimeZoneViewModel(tab1, localData).SetParentViewModel(this),
		};

		// Tab property changes are watched so the apply command can re-check whether it may run.
		foreach (var tab in TabsSource)
			tab.PropertyChanged += Tab_PropertyChanged;

		SelectedTab = tab1;

		// The timer is created disabled, so nothing loads until UpdateAccountInfoTab calls
		// Restart.
		_timer = new DispatcherTimer(_windowStatusTimerInterval, DispatcherPriority.Background, OnWindowStateTimerTick, Dispatcher.CurrentDispatcher) { IsEnabled = false };

		securityProvider.AddSecurityLoaded(UpdateAccountInfoTab);
		_closeCommand = new AsyncCommand<System.ComponentModel.CancelEventArgs>(OnCloseCommand, ApplyCommand_CanExecute);
		_applyCommand = new DelegateCommand(OnApplyCommandAsync);
	}

	public TimeZoneItemsViewModel[] TabsSource => _tabsSource;

	public TimeZoneItemsViewModel SelectedTab
	{
		get => _selectedTab;
		set => SetProperty(ref _selectedTab, value, nameof(SelectedTab));
	}

	public bool IsVisible
	{
		get => _isVisible;
		set => _isVisible = value;
	}

	private async void OnWindowStateTimerTick(object sender, EventArgs args)
	{
		var tab = SelectedTab;

		try
		{
			// The timer is stopped at once, so each restart gives a single reload; the tab is
			// captured first so finally clears busy on that same tab even if the selection
			// changes.
			_timer.Stop();
			tab.IsBusy = IsVisible;
			await Task.WhenAll(TabsSource.Select(t => t.LoadNewItemsAsync()));
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(this, "OnWindowStateTimerTick", ex, true);
		}
		finally
		{
			tab.IsBusy = false;
		}
	}

	private void UpdateAccountInfoTab(InstrumentFeed feed)
	{
		_timer.Restart();
	}

	private void Tab_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		// Only an AccountTypes change triggers the re-check, which enables the command when any
		// tab is changed.
		if (e.PropertyName == "AccountTypes")
			ApplyCommand.RaiseCanExecuteChanged();
	}

	public IDelegateCommand ApplyCommand => _closeCommand;

	private bool ApplyCommand_CanExecute(System.ComponentModel.CancelEventArgs arg)
	{
		return TabsSource.Any(t => t.IsChanged);
	}

	private async Task OnCloseCommand(System.ComponentModel.CancelEventArgs arg)
	{
		// This is true when any tab is changed; otherwise the handler does nothing and leaves
		// Cancel untouched.
		if (!TabsSource.All(t => !t.IsChanged))
		{
			// The pending close is cancelled, and the window is closed explicitly only after every
			// apply succeeds.
			arg.Cancel = true;

			var activeTab = SelectedTab;

			try
			{
				var applyTask = Task.WhenAll(TabsSource.Where(t => t.IsChanged).Select(t => t.ApplyChanges()));

				// The busy state is shown only if applying takes longer than 100 ms, so quick
				// applies cause no flicker.
				if (await Task.WhenAny(applyTask, Task.Delay(100)) != applyTask)
					activeTab.IsBusy = true;

				await applyTask;

				GetService<ICurrentWindowService>().Close();
			}
			catch (Exception ex)
			{
				// If applying fails, the error is logged and the window stays open.
				LoggerHelper.LogError(this, "ApplyCommand_Execute", ex, true);
			}
			finally
			{
				activeTab.IsBusy = false;
			}
		}
	}

	public ICommand CloseCommand => _applyCommand;
}
