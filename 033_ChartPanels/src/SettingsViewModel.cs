/*
 * Backs a dialog that loads a product license, shows its plans one at a time and lets the user
 * pick a plan to buy through an external link. LoadModelAsync fetches the license through the
 * update checker, and assigning Model triggers RevealPlans, which rebuilds PlansSource. Analytics
 * events go to the amplitude service at construction, on each buy, and on closing when no plan was
 * chosen. Buy sets TariffWasChosen only after the link opens, and OnClosing reads that flag, so a
 * successful buy suppresses the closing event.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.SystemStatistics.Amplitude;

internal sealed class SettingsViewModel : ViewModelBase, IWithDefaultDialogSize
{
	public SettingsViewModel(IAccountInfoProvider accountInfoProvider, IAmplitudeService amplitudeService, IUpdateChecker updateChecker)
	{
		if (accountInfoProvider == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805262842));
		}
		if (amplitudeService == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805262785));
		}
		if (updateChecker == null)
		{
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805262796));
		}
		this.amplitudeService = amplitudeService;
		this.updateChecker = updateChecker;
		this.accountInfoProvider = accountInfoProvider;
		// Sent as soon as the view model is built, before any license is loaded.
		this.amplitudeService.AppOpenedTariffsAll();
		onClosingCommand = new DelegateCommand(OnClosing, CanExecuteOnClosing);
		buyCommand = new DelegateCommand<SavingsViewModel>(Buy, CanBuy);
		closeCommand = new DelegateCommand(CloseWindow, CanClose);
		repeatCommand = new AsyncCommand(Repeat, CanRepeat, null);
	}

	public ResizeMode ResizeMode
	{
		get
		{
			return resizeMode;
		}
	}

	public bool TariffWasChosen
	{
		get
		{
			return tariffWasChosen;
		}
		set
		{
			tariffWasChosen = value;
		}
	}

	public bool IsBusy
	{
		get
		{
			return isBusy;
		}
		set
		{
			SetValue<bool>(ref isBusy, value, EmbeddedStringLoader.Lookup(1805380824));
		}
	}

	public ProductLicense? Model
	{
		get
		{
			return model;
		}
		set
		{
			// RevealPlans is passed as the change callback, so the plan list is rebuilt when a new
			// license is stored.
			SetValue<ProductLicense?>(ref model, value, RevealPlans, EmbeddedStringLoader.Lookup(1805382340));
		}
	}

	public ObservableCollection<SavingsViewModel> PlansSource
	{
		get
		{
			return plansSource;
		}
	}

	public bool HasLoadingError
	{
		get
		{
			return hasLoadingError;
		}
		set
		{
			SetValue<bool>(ref hasLoadingError, value, EmbeddedStringLoader.Lookup(1805262811));
		}
	}

	public async Task LoadModelAsync()
	{
		try
		{
			IsBusy = true;
			HasLoadingError = false;
			// A null result sets the error flag but leaves Model untouched, so a failed retry
			// keeps the plans from an earlier load on screen.
			ProductLicense? license = await updateChecker.LoadUpdateInfoAsync(false);
			if (license != null)
			{
				Model = license;
			}
			else
			{
				HasLoadingError = true;
			}
		}
		finally
		{
			// Runs even when loading throws, so the busy state is cleared; the exception still
			// reaches the caller.
			IsBusy = false;
		}
	}

	private async void RevealPlans()
	{
		// Clearing first makes a new license replace the shown plans rather than add to them; a
		// missing license or plan list gives an empty array.
		PlansSource.Clear();
		SavingsViewModel[] plans = Model?.ProductPlans?.Select(product => new SavingsViewModel(product)).ToArray() ?? Array.Empty<SavingsViewModel>();
		foreach (SavingsViewModel plan in plans)
		{
			PlansSource.Add(plan);
			// With four plans, the fourth appears about 600 ms after the first.
			await Task.Delay(200);
		}
	}

	public Size DefaultDialogSize
	{
		get
		{
			return defaultDialogSize;
		}
	}

	public ICommand OnClosingCommand
	{
		get
		{
			return onClosingCommand;
		}
	}

	private bool CanExecuteOnClosing()
	{
		return true;
	}

	private void OnClosing()
	{
		if (!TariffWasChosen)
		{
			// The task is discarded, so closing does not wait for the event to be sent.
			_ = amplitudeService.SendAsync(EmbeddedStringLoader.Lookup(1805262765), null);
		}
	}

	public ICommand BuyCommand
	{
		get
		{
			return buyCommand;
		}
	}

	private bool CanBuy(SavingsViewModel? plan)
	{
		return plan != null;
	}

	private void Buy(SavingsViewModel plan)
	{
		ProductInfo product = plan.Model;
		amplitudeService.SendAsync(EmbeddedStringLoader.Lookup(1805262744), new SubscriptionKey<string>(product.MarketingId));
		// If the link cannot be opened, the flag stays false and the window stays open, so a later
		// close still reports that no plan was chosen.
		if (!NetworkHelper.OpenLink(accountInfoProvider.BuildUri(product.Id).AbsoluteUri, false))
		{
			return;
		}
		TariffWasChosen = true;
		GetService<ICurrentWindowService>()?.Close();
	}

	public ICommand CloseCommand
	{
		get
		{
			return closeCommand;
		}
	}

	private bool CanClose()
	{
		return true;
	}

	private void CloseWindow()
	{
		GetService<ICurrentWindowService>().Close();
	}

	public ICommand RepeatCommand
	{
		get
		{
			return repeatCommand;
		}
	}

	private bool CanRepeat()
	{
		return true;
	}

	private Task Repeat()
	{
		return LoadModelAsync();
	}

	private readonly IAccountInfoProvider accountInfoProvider;

	private readonly IAmplitudeService amplitudeService;

	private readonly IUpdateChecker updateChecker;

	private ProductLicense? model;

	private bool isBusy;

	private bool hasLoadingError;

	private readonly ResizeMode resizeMode;

	private bool tariffWasChosen;

	private readonly ICommand onClosingCommand;

	private readonly ICommand buyCommand;

	private readonly ICommand closeCommand;

	private readonly ICommand repeatCommand;

	private readonly ObservableCollection<SavingsViewModel> plansSource = new ObservableCollection<SavingsViewModel>();

	/// <summary>
	/// Reported through IWithDefaultDialogSize as 900 wide by 500 high.
	/// </summary>
	private readonly Size defaultDialogSize = new Size(900.0, 500.0);
}
