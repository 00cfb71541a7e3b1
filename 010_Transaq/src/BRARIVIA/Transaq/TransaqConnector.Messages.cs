/*
 * Turns the native library's XML reports into the platform's securities, orders, own trades, order
 * books, portfolios and positions, and sends queued commands back to the library. Each Process
 * method takes one report element and reads its attributes and child values through
 * FeedExtensions. It then passes a fill-in callback to the matching base-class Process method.
 * Orders and trades are linked through three maps: transaction id to ExtId and back, filled when a
 * transaction result arrives, and order number to ExtId, filled from order reports and read by
 * trade reports. Every access to the send queue here happens under _sendQueueLockObj.
 */
namespace BRARIVIA.Transaq;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using OBVENO.DataFeedsCore;

using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;

// The connector's message handlers and send queue, as TransaqConnector.cs calls them, on the helpers
// in FeedExtensions and DepthBook.
public partial class TransaqConnector
{
	/// <summary>
	/// Timer callback: sends every queued command through the native library. A command the library
	/// refuses is answered like a cancel, under its transaction id.
	/// </summary>
	private void ProcessSendQueue(object? state)
	{
		// Each tuple holds the command text, the id to answer under (0 means no processed message
		// is made) and whether the command is a password change.
		Tuple<string, long, bool>[] commands;
		// The queue is copied and emptied under the lock, and the commands are sent after the lock
		// is released. Commands queued while the library is busy wait for the next tick and do not
		// block the code that enqueues them.
		lock (this._sendQueueLockObj)
		{
			commands = this._sendQueue.ToArray();
			this._sendQueue.Clear();
		}

		foreach (Tuple<string, long, bool> command in commands)
		{
			// The bridge is checked for each command, so a disconnect partway through the batch
			// cancels the rest instead of sending them.
			if (this._nativeBridge == null)
			{
				this.Cancel(command.Item2, command.Item3, "Нет подключения");
				continue;
			}

			// The library answers synchronously with an XML result, which is parsed at once.
			// Success is read only from the success attribute being exactly "true".
			XElement result = XElement.Parse(this._nativeBridge.ProcessString(ToXmlCommand(command.Item1)));
			if (FeedExtensions.GetAttributeValue(result, "success") == "true")
			{
				string? transaction = FeedExtensions.GetAttributeValue(result, "transactionid");
				// A processed message is made only when the command carries a non-zero id and the
				// library returned a transaction id. Fire-and-forget commands queued with id 0
				// produce nothing here.
				if (command.Item2 != 0 && transaction != null)
					this.CreateProcessedMessage(FeedExtensions.ParseValue<long>(transaction), command.Item2, null);
				if (command.Item3)
					this.PasswordChangedSuccessfully?.Invoke();
				continue;
			}

			// The error text comes from the message child if there is one, otherwise from the
			// whole element's text.
			string message = FeedExtensions.GetChildValue(result, "message") ?? result.Value;
			if (command.Item3)
				this.PasswordChangingFailed?.Invoke(new Exception(message));
			else
				this.Cancel(command.Item2, true, message);
		}
	}

	/// <summary>
	/// The library takes its commands as XML: one given as JSON, {"command": "name"}, goes to it as
	/// &lt;command id="name"/&gt;.
	/// </summary>
	private static string ToXmlCommand(string command)
	{
		// Text not starting with '{' is assumed to be XML already and is passed through unchanged.
		// For example, {"command": "get_securities"} becomes <command id="get_securities" />.
		if (!command.StartsWith('{'))
			return command;

		using var json = System.Text.Json.JsonDocument.Parse(command);
		// GetProperty throws when the JSON has no "command" property, and that exception leaves
		// ProcessSendQueue.
		return new XElement("command", new XAttribute("id", json.RootElement.GetProperty("command").GetString())).ToString();
	}

	private void ResetSendQueue()
	{
		// The timer is disposed under the same lock as the queue, so clearing and stopping happen
		// together with respect to other users of the lock.
		lock (this._sendQueueLockObj)
		{
			this._sendQueue.Clear();
			this._commandTriggerTimer?.Dispose();
			this._commandTriggerTimer = null;
		}
	}

	/// <summary>
	/// The answer to a sent order. Accepted, it binds the server's transaction to the order's ExtId;
	/// refused, it names the order by its ExtId and fails it. Either way the order is no longer
	/// monitored.
	/// </summary>
	private void ProcessTransactionResult(XElement element)
	{
		// The transaction id is parsed before the error check because both branches need it.
		long transactionId = FeedExtensions.ParseValue<long>(FeedExtensions.GetAttributeValue(element, "transactionid"));
		string? error = FeedExtensions.GetAttributeValue(element, "error");
		if (error != null)
		{
			// On error the order is found by the transaction id itself and set to Failed.
			this._monitoredOrders.Remove(transactionId);
			LoggerHelper.LogError(this, "Ошибка транзакции {id}: {error}", transactionId, error);
			base.ProcessOrder(transactionId, order => order.State = OrderStates.Failed);

			return;
		}

		string? extIdText = FeedExtensions.GetAttributeValue(element, "extid");
		// A successful result without an extid leaves the maps untouched, so later order reports
		// for that transaction cannot be resolved through them.
		if (extIdText == null)
			return;

		long extId = FeedExtensions.ParseValue<long>(extIdText);
		// Both directions are written so that order reports (by transaction) and commands (by
		// ExtId) can each find the other id.
		this._transactionToExtIdDict[transactionId] = extId;
		this._extIdToTransactionDict[extId] = transactionId;
		this._monitoredOrders.Remove(extId);
	}

	private void ProcessAnonymousSupport(XElement element)
	{
		string? error = FeedExtensions.GetAttributeValue(element, "error");
		if (error != null)
			base.RaiseError(new Exception(error));
	}

	private void ProcessSecurities(XElement element)
	{
		foreach (XElement security in element.Elements("security"))
			this.ProcessSecurityElement(security);
	}

	private void ProcessSecurityInfo(XElement element)
	{
		// A securityinfo report may wrap its security element or be the security itself; both
		// shapes are handled.
		XElement security = element.Element("security") ?? element;
		this.ProcessSecurityElement(security);
	}

	private void ProcessSecurityElement(XElement el)
	{
		// The secid is read as an attribute first and as a child value as a fallback.
		string secId = FeedExtensions.GetAttributeValue(el, "secid") ?? FeedExtensions.GetChildValue(el, "secid");
		string code = FeedExtensions.GetChildValue(el, "seccode");
		base.ProcessSecurity<XElement>(secId, code, el, (x, isNew, security) =>
		{
			security.Code = code;
			security.Name = FeedExtensions.GetChildValue(x, "shortname") ?? security.Name;
			string board = FeedExtensions.GetChildValue(x, "board");
			if (board != null)
			{
				// A board is used as the exchange name except "FUT", which is stored as "FORTS".
				// The security type changes only when the board maps to a known type, so an
				// unknown board keeps the previous type.
				security.Exchange = board == "FUT" ? "FORTS" : board;
				SecType type = board.ToSecType();
				if (type != FeedExtensions.UnknownSecType && type != FeedExtensions.UnmappedSecType)
					security.Type = type;
			}

			// Each numeric field is overwritten only when present, so a partial update keeps
			// earlier values.
			string? step = FeedExtensions.GetChildValue(x, "minstep");
			if (step != null)
				security.TickSize = FeedExtensions.ParseValue<decimal>(step);
			string? lot = FeedExtensions.GetChildValue(x, "lotsize");
			if (lot != null)
				security.LotSize = FeedExtensions.ParseValue<decimal>(lot);
			string? cost = FeedExtensions.GetChildValue(x, "point_cost");
			if (cost != null)
				security.TickCost = FeedExtensions.ParseValue<decimal>(cost);
			DateTime? expiry = x.GetExpiryDate();
			if (expiry != null)
				security.Expiration = expiry.Value;
		});
	}

	private void ProcessCandles(XElement element)
	{
		LoggerHelper.LogDebug(this, "Свечи: {data}", element);
	}

	private void ProcessCandleKinds(XElement element)
	{
		LoggerHelper.LogDebug(this, "Виды свечей: {data}", element);
	}

	/// <summary>
	/// Own trades, each bound to its order through the order number.
	/// </summary>
	private void ProcessTrades(XElement element)
	{
		foreach (XElement trade in element.Elements("trade"))
		{
			string orderNo = FeedExtensions.GetChildValue(trade, "orderno");
			// The order number is looked up in the map that ProcessOrderElement fills, and a null
			// number is looked up as an empty string.
			long extId = this._strTransactionToExtIdDict.TryGetValue(orderNo ?? string.Empty);
			string client = FeedExtensions.GetChildValue(trade, "client");
			string secId = FeedExtensions.GetChildValue(trade, "secid");
			base.ProcessMyTrade<XElement>(client, secId, extId, orderNo, FeedExtensions.GetChildValue(trade, "tradeno"), trade, (x, myTrade) =>
			{
				// Any buysell other than "S", including a missing one, counts as Buy.
				myTrade.OrderDirection = FeedExtensions.GetChildValue(x, "buysell") == "S" ? OrderDirections.Sell : OrderDirections.Buy;
				myTrade.Price = FeedExtensions.ParseValue<decimal>(FeedExtensions.GetChildValue(x, "price"));
				myTrade.Volume = FeedExtensions.ParseValue<decimal>(FeedExtensions.GetChildValue(x, "quantity"));
				myTrade.Time = FeedExtensions.ParseValue<DateTime>(FeedExtensions.GetChildValue(x, "time"));
			});
		}
	}

	private void ProcessOrders(XElement element)
	{
		foreach (XElement order in element.Elements("order"))
			this.ProcessOrderElement(order, false);
	}

	private void ProcessStops(XElement element)
	{
		foreach (XElement order in element.Elements("stoporder"))
			this.ProcessOrderElement(order, true);
	}

	/// <summary>
	/// An order report: its ExtId is resolved from the transaction id, and one not resolved yet is
	/// left for a later report.
	/// </summary>
	private void ProcessOrderElement(XElement el, bool isStop)
	{
		long transactionId = FeedExtensions.ParseValue<long>(FeedExtensions.GetAttributeValue(el, "transactionid"));
		string? orderNo = FeedExtensions.GetChildValue(el, isStop ? "activeorderno" : "orderno");
		long extId = this.ResolveExtId(el, isStop, transactionId, orderNo);
		// An ExtId of 0 means ResolveExtId could not link the report to an order, and the report
		// is dropped.
		if (extId == 0)
			return;

		// Recording the order number here lets ProcessTrades bind trades to this order.
		if (!orderNo.IsNullOrEmpty())
			this._strTransactionToExtIdDict[orderNo] = extId;

		string client = FeedExtensions.GetChildValue(el, "client");
		string secId = FeedExtensions.GetChildValue(el, "secid");
		base.ProcessOrder<XElement>(client, secId, extId, el, (x, isNew, order) =>
		{
			string? status = FeedExtensions.GetChildValue(x, "status");
			if (status != null)
				order.State = status.ToOrderState();
			string? price = FeedExtensions.GetChildValue(x, "price");
			if (price != null)
				order.Price = FeedExtensions.ParseValue<decimal>(price);
			string? balance = FeedExtensions.GetChildValue(x, "balance");
			if (balance != null)
				order.Unfilled = FeedExtensions.ParseValue<decimal>(balance);
			// Direction, type and quantity are set only on first sight. Later reports update only
			// status, price and balance.
			if (isNew)
			{
				order.Direction = FeedExtensions.GetChildValue(x, "buysell") == "S" ? OrderDirections.Sell : OrderDirections.Buy;
				// Stop reports are always Stop. Otherwise a missing price or the exact text "0"
				// gives Market; "0.00" would give Limit.
				order.Type = isStop ? OrderTypes.Stop : price == null || price == "0" ? OrderTypes.Market : OrderTypes.Limit;
				string? quantity = FeedExtensions.GetChildValue(x, "quantity");
				if (quantity != null)
					order.QuantityToFill = FeedExtensions.ParseValue<decimal>(quantity);
			}
		});
	}

	/// <summary>
	/// Book updates go into the DepthBook; each touched book's changes are then handed on as one
	/// batch.
	/// </summary>
	private void ProcessQuotes(XElement element)
	{
		foreach (XElement quote in element.Elements("quote"))
		{
			int secId = FeedExtensions.ParseValue<int>(FeedExtensions.GetAttributeValue(quote, "secid"));
			string? buy = FeedExtensions.GetChildValue(quote, "buy");
			string? sell = FeedExtensions.GetChildValue(quote, "sell");
			// Missing buy or sell volumes are passed as 0. The timestamp is local receive time,
			// because the quote carries none.
			this._depthBook.ApplyUpdate(secId, DateTime.Now,
				FeedExtensions.ParseValue<decimal>(FeedExtensions.GetChildValue(quote, "price")),
				buy == null ? 0 : FeedExtensions.ParseValue<int>(buy),
				sell == null ? 0 : FeedExtensions.ParseValue<int>(sell));
		}

		// Snapshots are taken only after every quote in the report has been applied, so each book
		// is published once per report and not once per quote.
		foreach (Tuple<int, ICollection<MarketDepth>> snapshot in this._depthBook.EnumerateSnapshots())
			base.ProcessMarketDepths(snapshot.Item1.ToInvariantString(), _ => snapshot.Item2);

		// The touched set is cleared after publishing, so the next report publishes only the books
		// it changes.
		this._depthBook.ClearTouchedKeys();
	}

	/// <summary>
	/// A money position names its client's portfolio: the portfolio gets the money register as a
	/// depo name, and unless only redrawn, its currency from the position.
	/// </summary>
	private void SetCombinedPortfolio(XElement element, bool redrawOnly)
	{
		string client = FeedExtensions.GetChildValue(element, "client");
		// A position without a client cannot name a portfolio and is skipped.
		if (client == null)
			return;

		base.ProcessPortfolio<XElement>(client, element, (x, portfolio) =>
		{
			string? register = FeedExtensions.GetChildValue(x, "register");
			if (register != null)
				FeedExtensions.AddDepoName(portfolio, register);
			// When redrawOnly is set, only the depo name is added and the T+ limits are left as
			// they are.
			if (!redrawOnly)
				portfolio.TPlusLimit = x.GetTPlusLimits();
		}, true);
	}

	private void ProcessSecurityLimits(IEnumerable<XElement> elements)
	{
		foreach (XElement security in elements)
		{
			// Securities are matched by code with a linear search for each element. A limit for a
			// code not yet known is dropped.
			Security? found = this.Securities.FirstOrDefault(s => s.Code == FeedExtensions.GetChildValue(security, "seccode"));
			if (found != null)
				this._securityToAllCreditDict[found] = FeedExtensions.GetChildValue(security, "credit") == "true";
		}
	}

	private void ProcessMoneyLimits(IEnumerable<XElement> elements)
	{
		foreach (XElement money in elements)
			this.SetCombinedPortfolio(money, false);
	}

	private void ProcessPortfolioValues(IEnumerable<XElement> elements)
	{
		foreach (XElement value in elements)
			LoggerHelper.LogDebug(this, "Оценка портфеля: {data}", value);
	}

	private void ProcessSecurityPositions(IEnumerable<XElement> elements)
	{
		foreach (XElement position in elements)
		{
			string client = FeedExtensions.GetChildValue(position, "client");
			string secId = FeedExtensions.GetChildValue(position, "secid");
			base.ProcessPosition<XElement>(client, secId, position, (x, isNew, manager) =>
			{
				// The T+ limits are set even when saldo is missing. The callback returns true only
				// when it also set the volume.
				manager.Position.TPlusLimit = x.GetTPlusLimits();
				string? saldo = FeedExtensions.GetChildValue(x, "saldo");
				if (saldo == null)
					return false;

				manager.Position.Volume = FeedExtensions.ParseValue<decimal>(saldo);
				return true;
			});
		}
	}
}
