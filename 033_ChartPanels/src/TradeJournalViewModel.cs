/*
 * Backs a trade journal panel. It mirrors the history trades of the current trading statistics
 * into a grid data source and saves and restores the grid layout through statistics settings. It
 * also lets the user edit a trade's comment. An edited trade is written back through the injected
 * history trade provider, and its row record is reloaded and saved. Any raised event clears the
 * data source.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Statistics;
using ChartPanels;
using DevExpress.Mvvm;
using BRARIVIA.Docking;
using BRARIVIA.Platform.Settings.Common;
using DevExpress.Xpf.Grid;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using Utils.Common.Collections;
using BRARIVIA.Localization;

[ClassFeature]
internal sealed class TradeJournalViewModel : ChartPanels.StatisticsHeaderViewModelBase,
	GridControlStoreHost,
	IStatisticsSettingsSink,
	IEventListener
{

	private readonly IHistoryTradeProvider _historyMyTrades;
	[FieldDescription]
	private string gridControlSettings;
	private DelegateCommand<HistoryTradeRecord> commentHistoryCommand;

	public TradeJournalViewModel(IHistoryTradeProvider historyMyTrades)
	{
		// The provider is required because every comment edit writes through it.
		if (historyMyTrades == null)
			throw new System.ArgumentNullException("historyMyTrades");
		_historyMyTrades = historyMyTrades;

	}

	public ActivatorFactory<HistoryTradeRecord, HistoryMyTrade> DataSource { get; } = new ActivatorFactory<HistoryTradeRecord, HistoryMyTrade>();
	#region Overrides of PanelViewModelBase

	protected override string GetHeaderText()
	{
		return Strings.Journal;
	}


	#endregion Overrides of PanelViewModelBase

	#region Implementation of IStatisticsSettingsSink
	void IStatisticsSettingsSink.ApplyStatisticsSettings(StatisticsSettings state)
	{
		this.RestoreGridControl(state.JournalGridLayout);
	}

	void IStatisticsSettingsSink.SaveStatisticsSettings(StatisticsSettings state)
	{
		this.SaveGridControl(d => state.JournalGridLayout = d);
	}

	#endregion Implementation of IStatisticsSettingsSink

	public string GridControlSettings
	{
		get => gridControlSettings;
		set
		{
			// Equal values return early, so a repeated assignment raises no change notification.
			if (Equals(gridControlSettings, value))
				return;
			gridControlSettings = value;
			RaisePropertyChanged(nameof(GridControlSettings));
		}
	}

	protected override void OnTradingStatisticsChanged()
	{
		// With no statistics the source becomes null.
		DataSource.Source = TradingStatistics?.HistoryMyTrades;
	}

	public void OnEventRaised(object sender, System.EventArgs e)
	{
		DataSource.Clear();
	}
	[MethodOptions(Category = "CanCommentHistory")]
	private void CommentHistory(HistoryTradeRecord record)
	{
		var order = record.Model;

		// Opens a multiline text input prefilled with the current comment; cancelling leaves the
		// trade untouched.
		var res = this.GetService<IDialogServiceEx>("ExternalDialogServiceEx").InputText(this, cfg => cfg
			.Text(order.Comment)
			.Multiline()
			.Title(Strings.EditComment));

		if (!res.IsOk) return;

		order.Comment = res.Text;

		// The trade goes back to the provider with its new comment, then the record reloads that
		// same model and saves its changes.
		_historyMyTrades.AddItem(order);
		record.LoadModel(order);
		record.SaveChanges();
    }

	private bool CanCommentHistory(HistoryTradeRecord record)
	{
		return record != null && record.Model != null;
	}

	/// <summary>
	/// Created once on first access; the true argument makes CanExecute requery through the WPF
	/// CommandManager, and CanCommentHistory rejects null rows and rows without a model.
	/// </summary>
	public DelegateCommand<HistoryTradeRecord> CommentHistoryCommand => commentHistoryCommand ?? (commentHistoryCommand = new DelegateCommand<HistoryTradeRecord>(CommentHistory, CanCommentHistory, true));
}
