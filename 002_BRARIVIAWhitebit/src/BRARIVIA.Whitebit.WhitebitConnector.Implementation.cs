/*
 * Turns Whitebit websocket pushes and instrument metadata into connector updates. WsClientOnEvent
 * dispatches each push by its runtime type, and for default pushes by method name, then switches
 * to the connector thread before calling the matching Process* method. Deal pushes go through
 * OnDealPush, which for collateral markets reloads open positions and recomputes the margin
 * portfolio's ClearingFee before recording the own trade. ProcessInstrument fills a security from
 * instrument metadata and stores the instrument as its Parent, which OnDealPush later reads to
 * detect collateral markets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BRARIVIA.Whitebit.WsMessages.Enums;
using BRARIVIA.Whitebit.WsMessages.Pushes;
using OBVENO.DataFeedsCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRARIVIA.Whitebit.RestMessages;
using BRARIVIA.Whitebit.RestMessages.Enums;
using BRARIVIA.Whitebit.RestMessages.Queries;
using Utils.Common;
using Action = System.Action;
using System.Security.Cryptography;
using WsBalance = BRARIVIA.Whitebit.WsMessages.Pushes.WsBalance<BRARIVIA.Whitebit.RestMessages.BalanceInfo>;
using WsBalanceMargin = BRARIVIA.Whitebit.WsMessages.Pushes.WsBalance<string>;

namespace BRARIVIA.Whitebit
{
  public partial class WhitebitConnector
  {
    /// <summary>
    /// Any push type or method name not handled here throws ArgumentOutOfRangeException.
    /// </summary>
    private async Task WsClientOnEvent(WsPush push)
    {
      switch (push)
      {
        case WsDefaultPush m:
          string method = m.Method;
          switch (method)
          {
            case "lastdeals_update" :
              var market = (string) m.Params[0];
              var dealsPack = (List<WsTrade>) m.Params[1];
              // An empty trade pack is dropped before any thread switch or processing.
              if(dealsPack is {Count: 0})
                break;
              if (market != null)
              {
                // In every branch the Process* call comes only after awaiting the switch to the
                // connector thread.
                await SwitchToConnectorThreadAsync();
                ProcessTrades(dealsPack, market);
              }
              break;
            case "depth_update":
              // For depth pushes the book is read from index 1 and the market name from index 2,
              // unlike trade pushes, which carry the market at index 0.
              var dom = (WsDom) m.Params[1];
              var marketName = (string) m.Params[2];
              if(dom==null)
                break;
              if (marketName != null)
              {
                await SwitchToConnectorThreadAsync();
                ProcessDepthUpdate(dom, marketName);
              }
              break;
            case "ordersPending_update":
              var state = (WsOrderState) m.Params[0];
              var order = (WsOrder) m.Params[1];
              await SwitchToConnectorThreadAsync();
              ProcessOrderUpdate(state, order);
              break;
            // An OCO push carries both legs, and each leg is applied as a separate order update
            // with the same state.
            case "OCOpending_update":
              var ocoState = (WsOrderState) m.Params[0];
              var ocoOrder = (WsOcoOrder) m.Params[1];
              await SwitchToConnectorThreadAsync();
              ProcessOrderUpdate(ocoState, ocoOrder.TakeProfit);
              ProcessOrderUpdate(ocoState, ocoOrder.StopLoss);
              break;
            case "deals_update":
              // The deal is parsed from the raw params; a null result throws instead of being
              // skipped.
              var deal = WhitebitExtensions.ToDeal(m.Params);
              if(deal==null)
                throw new TypeInitializationException(nameof(WsDeal), null);
              await SwitchToConnectorThreadAsync();
              await OnDealPush(deal);
              break;
            default:
              throw new ArgumentOutOfRangeException("WsPush|Method|Unknown " + m.Method);
          }
          break;
        case WsBalance bl:
          var balances = bl.Params;
          if(balances == null)
            break;
          await SwitchToConnectorThreadAsync();
          // A balance push holds a list of currency maps, and every currency entry in every map
          // goes to ProcessBalance.
          foreach (var currencies in balances)
          foreach (var (key, value) in currencies)
            ProcessBalance(key, value);
          break;
        case WsBalanceMargin bm:
          var margins = bm.Params;
          if(margins == null)
            break;
          await SwitchToConnectorThreadAsync();
          foreach (var currencies in margins)
          foreach (var (key, value) in currencies)
          {
            var margin = value.StrToDecimal();
            // The margin amount is written as ClearingFee on a portfolio whose id and name are the
            // currency's portfolio code plus "_margin". For example, key USDT maps to
            // BuildPortfolioCode("USDT") + "_margin".
            var accId = $"{BuildPortfolioCode(key)}_margin";
            ProcessPortfolio(accId, accId, portfolio => portfolio.ClearingFee = margin);
          }
          break;
        default:
          throw new ArgumentOutOfRangeException("WsPush|Method|Unknown " + push.Method);
      }
    }

    private async Task OnDealPush(WsDeal deal)
    {
      var instrument = (WhitebitInstrument) Securities
        .FirstOrDefault(i=>i.Code == deal.Market)?.Parent;
      // Only deals on collateral instruments trigger a REST reload of open positions; spot deals
      // go straight to trade recording.
      if(instrument?.IsCollateral == true)
      {
        var items = await GetOpenPositionsAsync();
        await SwitchToConnectorThreadAsync();
        foreach (var data in items)
          ProcessPositionUpdate(data);
        var markets = items.Select(i => i.Market).ToList();
        // Only positions whose market appears in the reloaded list are reset and re-summed.
        var positions = Positions.Where(i => markets.Contains(i.Security.Code));
        foreach (var position in positions)
        {
          var security = Securities.First(i => i.Code == position.Security.Code);
          var portfolio = OnGetPortfolios(security).FirstOrDefault(i => i.AccountID.EndsWith("_margin"))
                          ?? throw new NullReferenceException("Portfolio for " + position.SecurityId + " not found");
          var accountId = portfolio.AccountID;

          ProcessPosition(accountId, security.Code, (_, manager) =>
          {
            // A position without risk data gets fresh margin settings, and the record is copied
            // with Margin set to 0.
            var risk = (PositionRisk) manager.Position.Risk ?? CreateMarginSettings();
            return manager.Update(0, null, null, null, null, null, risk with { Margin = 0 });
          });
          // ClearingFee is rebuilt from scratch as the margins in _portfolioValue for this account
          // plus the risk margins of the account's positions, with missing risk counted as 0.
          ProcessPortfolio(accountId, accountId, pf => pf.ClearingFee =
              _portfolioValue.Where(i => i.Key.Item1 == accountId)
                .Sum(i => i.Value.Margin) +
              Positions.Where(s => s.Portfolio.AccountID == accountId).Sum(k => k.Risk?.Margin ?? 0));
        }
      }
      // The order id is the last Delim-separated part of the client id when it parses as a number.
      // Otherwise it is generated from the exchange order id and the market.
      var id = deal.ClientId.Split(Delim, StringSplitOptions.None).Last()
        .ToInt64() ?? GenerateOrderId(deal.OrderId.ToString(), deal.Market);
      ProcessMyTrade(id, deal.Id.ToString(), mt =>
      {
        mt.Price = deal.Price.StrToDecimal();
        mt.Time = deal.Time.SecondsToUnix();
        mt.Volume = deal.Amount.StrToDecimal();
        // The fee is stored negated, so a fee of "0.1" becomes a commission of -0.1.
        mt.Commission = -deal.Fee.StrToDecimal();
      });
    }

    private void ProcessInstrument(WhitebitInstrument instrument)
    {
      var name = instrument.Name;
      var exchange = instrument.Market;
      var type = instrument.Type;
      TryAddSecurity(name, name, exchange, IDLE, (_, isNew, security) =>
      {
        if (isNew)
        {
          security.Code = instrument.Name;
          security.Instrument = instrument.Name;
          security.Exchange = exchange;
          // The security type is chosen by the market's board (spot or futures) and is set only
          // when the security is new; any other board throws.
          security.Type = type switch
          {
            WhitebitConstants.Boards.Spot => SecType.Spot,
            WhitebitConstants.Boards.Futures => SecType.Future,
            _ => throw new ArgumentException("Unknown instrument type " + type)
          };
        }

        // These precision checks run on every call, not only for new securities, so missing
        // precision always throws.
        if (string.IsNullOrEmpty(instrument.MoneyPrec))
          throw new ArgumentNullException(name + " " + nameof(instrument.MoneyPrec) + " or " + nameof(instrument.Money));
        if (string.IsNullOrEmpty(instrument.StockPrec))
          throw new ArgumentNullException(name + " " + nameof(instrument.StockPrec) + " or " + nameof(instrument.Stock));
        // Precision is a count of decimals: MoneyPrec "2" gives 10^-2, a tick of 0.01. StockPrec
        // gives the lot size the same way.
        var tick = (decimal) Math.Pow(10, (double) -instrument.MoneyPrec.StrToDecimal());
        var lot = (decimal) Math.Pow(10, (double) -instrument.StockPrec.StrToDecimal());
        var min = instrument.MinAmount.StrToDecimal();
        security.TickSize = tick;
        security.LotSize = lot;
        security.TickCost = security.TickSize;
        security.LotMinSize = min;
        security.BaseCurrency = instrument.Stock;
        // Perpetual markets report "PERP" as their money, which is mapped to the PERP constant.
        security.QuoteCurrency = instrument.Money == "PERP" ? PERP :  instrument.Money;

        // Fee strings are parsed once here, so later fee lookups can read the decimal values on
        // the instrument.
        instrument.DecimalMaker = instrument.MakerFee.StrToDecimal();
        instrument.DecimalTaker = instrument.TakerFee.StrToDecimal();
        security.Parent = instrument;
      });
    }
  }
}
