/*
 * Sets up per-instrument leverage data and account positions for the Bitget connector, and runs a
 * timed refresh loop for demo accounts. InitInstruments records the security and reads its
 * leverage range. For each margin coin of its market, it fetches the account instrument through
 * FetchAccountInstrument and stores the current leverage in the shared _leverages map. It then
 * switches to the connector thread to process a portfolio and a position per coin, and a
 * TaskCanceledException disconnects the connector.
 */
namespace BRARIVIA.Bitget;

using OBVENO.DataFeedsCore;
using Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Utils.Common.Logging;
using Utils.Common.Network;
using RestMessages;
using BRARIVIA.Bitget.Localization;
using Security = OBVENO.DataFeedsCore.Security;
using Utils.Common;
using System.Net.WebSockets;

public partial class BitgetConnector 
	: AsyncConnector<string, string>
{
	/// <summary>
	/// Polls on a timer only for demo accounts; the delay is ApiSettings.StopOrdersRefresh minutes,
	/// so a value of 5 waits five minutes between calls to RefreshAllOrders.
	/// </summary>
	private async Task FundingGetter()
	{
		if (!ApiSettings.DemoAccount)
			return;

		try
		{
			while (!_tokenSource.Token.IsCancellationRequested)
			{
				await Task.Delay(TimeSpan.FromMinutes(ApiSettings.StopOrdersRefresh), _tokenSource.Token);
				await RefreshAllOrders();
			}
		}
		catch (TaskCanceledException e)
		{
			// Cancelling _tokenSource ends the Delay with this exception, so a normal shutdown is
			// only logged.
			LoggerHelper.LogInfo(this, App.ResString(BitgetKeys.TaskWasCanceled), e.Message);
		}
		catch (Exception e)
		{
			LoggerHelper.LogError(this, App.ResString(BitgetKeys.ErrorInLeverage), e.Message);
			// Any other failure is logged and rethrown as an OperationCanceledException with the
			// original as its inner exception.
			throw new OperationCanceledException(e.Message, e);
		}
	}

	/// <summary>
	/// Does nothing without an API key; the code stays in _requestedSecurities unless the load ends
	/// with a TaskCanceledException.
	/// </summary>
	private async Task InitInstruments(Security security)
	{
		if (string.IsNullOrEmpty(ApiSettings.Key))
			return;

		try
		{
			_requestedSecurities.Add(security.Code);
			// Keeps an existing entry, so repeated calls reuse the same leverage object.
			_leverages.AddOrUpdate(security.Code, new BitgetInstrumentLeverageInfo(), (code, existing) => existing);

			var leverageRange = await GetLeverage(security.Code);

			if (_disconnectToken.IsCancellationRequested)
				return;

			if (leverageRange is null)
			{
				_leverages[security.Code].MaxLeverage = 100;
				_leverages[security.Code].MinLeverage = 1;
				LoggerHelper.LogWarn(this, $"{security.Code}:{App.ResString(BitgetKeys.GettingMaxmaxLeverage)}");
			}
			else
			{
				// A range field that does not convert falls back to the same 100 and 1 bounds used
				// when no range comes back.
				_leverages[security.Code].MaxLeverage = leverageRange.MaxLeverage.ToInt32() ?? 100;
				_leverages[security.Code].MinLeverage = leverageRange.MinLeverage.ToInt32() ?? 1;
			}

			var bitgetMarket = (BitgetMarket)security.Parent;
			foreach (var currency in bitgetMarket.SupportMarginCoins)
			{
				var instrument = await FetchAccountInstrument(security.Code, currency);

				if (_disconnectToken.IsCancellationRequested)
					return;

				if (instrument is null)
				{
					LoggerHelper.LogWarn(this, $"{security.Code}:{App.ResString(BitgetKeys.GettingMaxmaxLeverage)}");
				}

				// With no account data the coin is treated as cross margin at leverage 20;
				// isolated mode takes FixedLongLeverage, cross mode takes CrossMarginLeverage.
				var marginMode = instrument?.MarginMode ?? "crossed";
				var longLeverage = instrument?.FixedLongLeverage ?? 20;
				var shortLeverage = instrument?.CrossMarginLeverage ?? 20;

				// The update delegate replaces any earlier value, so each call stores the latest
				// account data.
				_leverages[security.Code].LeverageValue.AddOrUpdate(
					currency,
					new BitgetCurrentLeverage { IsIsolated = marginMode == "isolated", CurrentLeverage = marginMode == "isolated" ? longLeverage : shortLeverage },
					(_, _) => new BitgetCurrentLeverage { IsIsolated = marginMode == "isolated", CurrentLeverage = marginMode == "isolated" ? longLeverage : shortLeverage }
				);
			}
			// The portfolio and position updates below run on the connector thread.
			await SwitchToConnectorThreadAsync();

			var instrumentLeverageInfo = _leverages[security.Code];
			foreach (var currency in bitgetMarket.SupportMarginCoins)
			{
				var portfolioId = GeneratePortflioKey(currency);

				// A coin with no matching portfolio gets one keyed by GeneratePortflioKey, with
				// its currency parsed case-insensitively or left null, and that key serves as the
				// account id.
				var accountId = Portfolios.FirstOrDefault(portfolio => currency.Equals(portfolio.Currency))?.AccountID;
				if (accountId is null)
				{
					ProcessPortfolio(portfolioId, portfolioId, portfolio => portfolio.Currency = Enum.TryParse(currency, true, out Currencies c) ? c : null);
					accountId = portfolioId;
				}

				// A coin missing from LeverageValue gets no position; on disconnect the loop stops
				// instead of logging each coin.
				if (!instrumentLeverageInfo.LeverageValue.TryGetValue(currency, out var value))
				{
					if (_disconnectToken.IsCancellationRequested)
						break;

					LoggerHelper.LogError(this, $"{security.Code}--{App.ResString(BitgetKeys.HttpConnectQueryPositionMode)}{currency}{App.ResString(BitgetKeys.Fail)}");
					continue;
				}

				ProcessPosition(accountId, security.Instrument, (isNew, position) =>
				{
					return true;
				});
			}
		}
		catch (TaskCanceledException e)
		{
			// Undoes the registration made at the start, so the code is not left marked as
			// requested.
			_requestedSecurities.Remove(security.Code);
			_err = e;
			Disconnect(true);
		}
	}

	internal async Task<AccountInstrument> FetchAccountInstrument(string code, string marginCoin)
	{
		BitgetAccountResponse message = null!;

		// Sends up to five requests; the loop leaves early only on disconnect or on a reply whose
		// Msg is not "success", which yields null, and code 40015 is logged with the attempt
		// number.
		for (int i = 1; i <= 5; i++)
		{
			message = await GetAccountInstrument(marginCoin, code);

			if (_disconnectToken.IsCancellationRequested)
				return null;

			if (message.Msg != "success")
			{
				if (message.Code == "40015")
				{
					LoggerHelper.LogWarn(this, $"{code} -> {marginCoin} | {App.ResString(BitgetKeys.NotExistAccount)} | {i}");
				}
				else
				{
					LoggerHelper.LogWarn(this, $"{code} -> {marginCoin} | {App.ResString(BitgetKeys.GetAccountError)}{message.Msg}");
				}

				return null;
			}
		}

		// After five successful replies, the Data of the last one is returned.
		return message?.Data;
	}
}
