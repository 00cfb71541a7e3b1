/*
 * Runs the setup interview wizard. Four numbered question pages and a completion page are built up
 * front, and when the market question page is generated, connector setup pages matching the chosen
 * markets are inserted. The first visit to each kind of connector page sends one analytics event.
 * On close, unless the current page vetoes it, the shared InterviewData is marked finished or
 * canceled, every page that handles interviews writes its answers into it, and the result is
 * traced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.ViewModels.Interviews.SetupWorkspace;
using BRARIVIA.SystemStatistics.Amplitude;
using BRARIVIA.SystemStatistics.Models;
using ICommand = System.Windows.Input.ICommand;

internal sealed class SetupInterviewViewModel : WizardViewModelBase, IWithDisplayTitle, IWithDefaultDialogSize
{
	/// <summary>
	/// Market types whose supplier-selection event has already been sent. The set is never cleared,
	/// so revisiting a page or regenerating pages does not resend the event.
	/// </summary>
	private readonly HashSet<MarketTypes> openedMarketTypes = new HashSet<MarketTypes>();

	private readonly Size defaultDialogSize = new Size(440.0, 420.0);

	private readonly InterviewData model = new InterviewData();

	private string displayTitle;

	private readonly ICommand closeCommand;

	private readonly IRecommendedTemplateSource templateSource;

	private readonly IConnectorSettingsCollection connectorSettings;

	private readonly IConnectorManager connectorManager;

	private readonly IItemCollectionHandler itemCollectionHandler;

	private readonly IAmplitudeService amplitudeService;

	private bool isDemo;

	private bool isExpired;

	public SetupInterviewViewModel(IRecommendedTemplateSource eventPublisher, IConnectorSettingsCollection dialogCoordinator, IConnectorManager supplierManager, IItemCollectionHandler highlightTimeService, IAmplitudeService amplitudeService)
		: base(amplitudeService)
	{
		if (eventPublisher == null)
		{
			throw new ArgumentNullException("eventPublisher");
		}
		if (dialogCoordinator == null)
		{
			throw new ArgumentNullException("dialogCoordinator");
		}
		if (supplierManager == null)
		{
			throw new ArgumentNullException("supplierManager");
		}
		if (highlightTimeService == null)
		{
			throw new ArgumentNullException("highlightTimeService");
		}
		// Question pages are titled 1 to 4 of 4 through the localized format; the completion page
		// gets no title.
		base.PagesSource.AddRange(new WizardPageViewModel[5]
		{
			new MarketInterestStep(amplitudeService)
			{
				Title = string.Format(Strings.QuestionFormat, 1, 4)
			},
			new InterviewStatisticsViewModel(amplitudeService)
			{
				Title = string.Format(Strings.QuestionFormat, 2, 4)
			},
			new ReferralSourceStep(amplitudeService)
			{
				Title = string.Format(Strings.QuestionFormat, 3, 4)
			},
			new TradingExperienceStep(amplitudeService)
			{
				Title = string.Format(Strings.QuestionFormat, 4, 4)
			},
			new CompletionPage()
		});
		templateSource = eventPublisher;
		connectorSettings = dialogCoordinator;
		connectorManager = supplierManager;
		itemCollectionHandler = highlightTimeService;
		this.amplitudeService = amplitudeService;
		// CloseCommand takes the window's CancelEventArgs so that OnClose can veto the close.
		closeCommand = new DelegateCommand<CancelEventArgs>(OnClose, CanClose);
	}

	public bool IsDemo
	{
		get
		{
			return isDemo;
		}
		set
		{
			isDemo = value;
		}
	}

	/// <summary>
	/// IsExpired must be set before the market page is generated. While it is true, only the crypto
	/// page is inserted.
	/// </summary>
	public bool IsExpired
	{
		get
		{
			return isExpired;
		}
		set
		{
			isExpired = value;
		}
	}

	public InterviewData Model => model;

	protected override void OnPageGenerating(WizardPageViewModel objectToNavigate)
	{
		// Only the market question page triggers insertion; other pages pass through untouched.
		if (!(objectToNavigate is MarketInterestStep marketStep))
		{
			return;
		}
		// Pages added on an earlier pass are removed first. Changing the answers and coming back
		// then rebuilds the set rather than adding to it.
		RemoveAddedPages();
		// Stocks and futures share one page: choosing US/EU stocks, futures or both inserts a
		// single USEUFutures connector page. For example, stocks plus Forex, when not expired,
		// yields that page and the Forex page.
		if (!IsExpired && (marketStep.USEUFutures || marketStep.USEUStocks))
		{
			InsertPage(new ConnectorSetupViewModel2(MarketTypes.USEUFutures, templateSource, connectorSettings, connectorManager, itemCollectionHandler, amplitudeService), null);
		}
		if (marketStep.CryptoCurrencies)
		{
			InsertPage(new CryptoConnectorsStep(templateSource, connectorSettings, connectorManager, itemCollectionHandler, amplitudeService), null);
		}
		if (!IsExpired && marketStep.MOEX)
		{
			InsertPage(new ConnectorSetupViewModel2(MarketTypes.MOEX, templateSource, connectorSettings, connectorManager, itemCollectionHandler, amplitudeService), null);
		}
		if (!IsExpired && marketStep.Forex)
		{
			InsertPage(new ForexSetupViewModel(templateSource, connectorSettings, connectorManager, itemCollectionHandler, amplitudeService), null);
		}
	}

	protected override void OnCurrentPageChanged(WizardPageViewModel fromPage, WizardPageViewModel toPage)
	{
		base.OnCurrentPageChanged(fromPage, toPage);
		if (toPage is ConnectorSetupViewModel2 connectorSetup)
		{
			if (openedMarketTypes.Contains(connectorSetup.MarketType))
			{
				return;
			}
			// The type property is the enum name, for example "MOEX", so futures and MOEX pages
			// are tracked separately.
			Dictionary<string, string> properties = new Dictionary<string, string> { { "type", connectorSetup.MarketType.ToString() } };
			AmplitudeExtensions.OpenedSupplierSelectionWindow(amplitudeService, properties);
			openedMarketTypes.Add(connectorSetup.MarketType);
		}
		else if (toPage is CryptoConnectorsStep)
		{
			if (!openedMarketTypes.Contains(MarketTypes.Crypto))
			{
				Dictionary<string, string> properties2 = new Dictionary<string, string> { { "type", "Crypto" } };
				AmplitudeExtensions.OpenedSupplierSelectionWindow(amplitudeService, properties2);
				openedMarketTypes.Add(MarketTypes.Crypto);
			}
		}
		else if (toPage is ForexSetupViewModel && !openedMarketTypes.Contains(MarketTypes.Forex))
		{
			Dictionary<string, string> properties3 = new Dictionary<string, string> { { "type", "Forex" } };
			AmplitudeExtensions.OpenedSupplierSelectionWindow(amplitudeService, properties3);
			openedMarketTypes.Add(MarketTypes.Forex);
		}
	}

	public string DisplayTitle
	{
		get
		{
			return displayTitle;
		}
		set
		{
			SetValue(ref displayTitle, value, "DisplayTitle");
		}
	}

	public Size DefaultDialogSize
	{
		get
		{
			return defaultDialogSize;
		}
	}

	public ICommand CloseCommand
	{
		get
		{
			return closeCommand;
		}
	}

	private bool CanClose(CancelEventArgs d)
	{
		return true;
	}

	private void OnClose(CancelEventArgs d)
	{
		// A guarding page that disallows closing cancels the event, which also skips the handlers
		// and the trace.
		if (CurrentPage is ICloseGuard closeGuard && !closeGuard.AllowClose)
		{
			d.Cancel = true;
			return;
		}
		InterviewData coreData = Model;
		coreData.IsFinished = IsFinished;
		// Any close before the wizard finishes counts as canceled.
		coreData.IsCanceled = !IsFinished;
		// Only pages in PagesSource that implement IInterviewHandler contribute, and each writes
		// into the same InterviewData instance.
		foreach (IInterviewHandler item in PagesSource.OfType<IInterviewHandler>())
		{
			item.Handle(coreData);
		}
		TraceExtensions.TraceInterview(this, coreData);
	}
}
