/*
 * Builds outgoing SBE messages from domain objects: logon and logout, subscription filter requests
 * and results, rejects, contract lists, single trade or depth updates, and depth snapshots. The
 * header wrapper passed in is shared by all factories, and its HeaderSize decides where each
 * message body starts. The factories that carry repeating groups allocate a DirectBuffer sized as
 * header plus fixed block plus per-entry size plus a 4-byte group header, wrap the message after
 * the header, and fill fields and group entries. Each factory calls headerWrapper.Encode last,
 * after the body is filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Sbe.Messages;
using Utils.Common;
using Utils.Common.Logging;

namespace BRARIVIA.Core.Sbe
{
	public static class SbeMessageExtensions
	{
		/// <summary>
		/// A null decimal becomes NaN, so FromSbeDouble can turn it back into null: null → NaN →
		/// null, and 1.5m → 1.5 → 1.5m.
		/// </summary>
		public static double ToSbeDouble(this decimal? value)
		{
			return value == null ? double.NaN : (double)value.Value;
		}

		/// <summary>
		/// Only NaN maps to null; an infinite or out-of-range double makes the decimal cast throw
		/// OverflowException.
		/// </summary>
		public static decimal? FromSbeDouble(this double value)
		{
			return double.IsNaN(value) ? default(decimal?) : (decimal)value;
		}

		public static ISbeMessage CreateLogonMessasge(this ISbeMessageHeaderWrapper headerWrapper, string login, string password)
		{
			if (headerWrapper == null)
			{
				throw new ArgumentNullException("headerWrapper");
			}

			// The logon body is fixed at 361 bytes after the header; login and password are each
			// written as 180-byte fields.
			var buffer = new DirectBuffer(headerWrapper.HeaderSize + 361);
			
			LogonMessage message = new LogonMessage();
			// The body is wrapped at HeaderSize so the header bytes in front of it stay free for
			// Encode to fill.
			message.WrapForEncode(buffer, headerWrapper.HeaderSize);
			message.SetLogin(login.ToBytes(180));
			message.SetPassword(password.ToBytes(180));
			headerWrapper.Encode(message);

			return message;
		}

		public static ISbeMessage CreateLogoutMessasge(this ISbeMessageHeaderWrapper headerWrapper, string error)
		{
			if (headerWrapper == null)
			{
				throw new ArgumentNullException("headerWrapper");
			}

			if (error == null)
			{
				throw new ArgumentNullException("error");
			}

			// Unlike the group messages, the logout message gets only the header size in its
			// constructor, not a buffer built here.
			LogoutMessage message = new LogoutMessage(headerWrapper.HeaderSize);
			message.SetText(error.ToBytes(180));
			headerWrapper.Encode(message);

			return message;
		}

		public static ISbeMessage CreateSubscriptionFilterMessage(this ISbeMessageHeaderWrapper headerWrapper, SubscriptionFilter filter, bool isSubscribe)
		{
			if (headerWrapper == null)
			{
				throw new ArgumentNullException("headerWrapper");
			}

			if (filter == null)
			{
				throw new ArgumentNullException("filter");
			}

			// Size is header + 11 fixed bytes + 40 per filter + 4 for the group header; with a
			// 1-byte header and 3 filters: 1 + 11 + 120 + 4 = 136.
			DirectBuffer buffer = new DirectBuffer(headerWrapper.HeaderSize + 11 + (filter.Filters.Length * 40) + 4);

			SubscriptionFilterMessage message = new SubscriptionFilterMessage();
			message.WrapForEncode(buffer, headerWrapper.HeaderSize);
			
			message.RequestId = filter.RequestId;
			// Enum values are carried over by their numeric value, so the domain and SBE enums
			// must use the same numbering.
			message.InstrumentType = (SbeInstrumentTypes)((sbyte)filter.Type);
			message.SubscriptionType = (SbeMarketDataSubscriptionTypes)((byte)filter.Subscription);
			message.IsSubscribe = isSubscribe ? SbeBooleanTypes.True : SbeBooleanTypes.False;
			
			// The group count is written first and Next is then called once per filter; the loop
			// runs over the same array, so the count and the number of entries match.
			var group = message.FiltersCount(filter.Filters.Length);
			foreach (ContractFilter contractFilter in filter.Filters)
			{
				var fg = group.Next();
				fg.ContractId = contractFilter.ContractId;
				fg.SetCode(contractFilter.Code.ToBytes(16));
				fg.SetExchange(contractFilter.Exchange.ToBytes(16));
			}
			
			headerWrapper.Encode(message);

			return message;
		}

		/// <summary>
		/// Same as CreateSubscriptionFilterMessage, but code and exchange use 32-byte fields,
		/// making each entry 72 bytes; 3 filters with a 1-byte header need 1 + 11 + 216 + 4 = 232.
		/// </summary>
		public static ISbeMessage CreateSubscriptionFilterMessage2(this ISbeMessageHeaderWrapper headerWrapper, SubscriptionFilter filter, bool isSubscribe)
		{
			if (headerWrapper == null)
			{
				throw new ArgumentNullException("headerWrapper");
			}

			if (filter == null)
			{
				throw new ArgumentNullException("filter");
			}

			DirectBuffer buffer = new DirectBuffer(headerWrapper.HeaderSize + 11 + (filter.Filters.Length * 72) + 4);

			SubscriptionFilterMessage2 message = new SubscriptionFilterMessage2();
			message.WrapForEncode(buffer, headerWrapper.HeaderSize);
			
			message.RequestId = filter.RequestId;
			message.InstrumentType = (SbeInstrumentTypes)((sbyte)filter.Type);
			message.SubscriptionType = (SbeMarketDataSubscriptionTypes)((byte)filter.Subscription);
			message.IsSubscribe = isSubscribe ? SbeBooleanTypes.True : SbeBooleanTypes.False;
			
			var group = message.FiltersCount(filter.Filters.Length);
			foreach (ContractFilter contractFilter in filter.Filters)
			{
				var fg = group.Next();
				fg.ContractId = contractFilter.ContractId;
				fg.SetCode(contractFilter.Code.ToBytes(32));
				fg.SetExchange(contractFilter.Exchange.ToBytes(32));
			}
			
			headerWrapper.Encode(message);

			return message;
		}

		public static ISbeMessage CreateSubscriptionResultMessage(this ISbeMessageHeaderWrapper headerWrapper, SubscriptionResult result)
		{
			if (headerWrapper == null)
			{
				throw new ArgumentNullException("headerWrapper");
			}

			if (result == null)
			{
				throw new ArgumentNullException("result");
			}

			// Header + 8 fixed bytes + 9 per result + 4 for the group header; 2 results with a
			// 1-byte header: 1 + 8 + 18 + 4 = 31.
			var buffer = new DirectBuffer(headerWrapper.HeaderSize + 8 + (result.Results.Length * 9) + 4);

			SubscriptionResultMessage message = new SubscriptionResultMessage();
			message.WrapForEncode(buffer, headerWrapper.HeaderSize);
			
			message.RequestId = result.RequestId;
            
            var group = message.ResultsCount(result.Results.Length);
			foreach (ContractSubscriptionResult cr in result.Results)
			{
				var rg = group.Next();
				rg.ContractId = cr.ContractId;
				// The result code is copied by its numeric value into the reject-reason enum.
				rg.Result = (SbeMarketDataRejectReasons)((byte)cr.Result);
			}

            headerWrapper.Encode(message);

			return message;
		}        

		public static ISbeMessage CreateMarketDataRejectMessasge(this ISbeMessageHeaderWrapper headerWrapper, long requestId, string error)
		{
			if (headerWrapper == null)
			{
				throw new ArgumentNullException("headerWrapper");
			}

			if (error == null)
			{
				throw new ArgumentNullException("error");
			}

			// The reason is always InsufficientPermissions; only the text changes between calls.
			MarketDataRejectMessage message = new MarketDataRejectMessage(headerWrapper.HeaderSize)
			{
				RequestId   = requestId,
				Reason      = SbeMarketDataRejectReasons.InsufficientPermissions
			};
			message.SetText(error.ToBytes(180));
			
			headerWrapper.Encode(message);

			return message;
		}

		public static ISbeMessage CreateContractsDefinitionsMessage(this ISbeMessageHeaderWrapper headerWrapper, long requestId,
			ICollection<Contract> contracts)
		{
			if (headerWrapper == null)
			{
				throw new ArgumentNullException("headerWrapper");
			}

			if (contracts == null)
			{
				throw new ArgumentNullException("contracts");
			}

			// Only contracts whose Code fits 16 characters are counted, matching the skip at the
			// top of the loop, so the group count equals the entries written. With 5 contracts,
			// one having a 20-character code, realCount is 4 and the body takes 8 + 4 × 145 + 4
			// bytes.
			var realCount = contracts.Count(c => c.Code.Length <= 16);
			var buffer = new DirectBuffer(headerWrapper.HeaderSize + 8 + realCount * 145 + 4);

			ContractsDefinitionsMessage message = new ContractsDefinitionsMessage();
			message.WrapForEncode(buffer, headerWrapper.HeaderSize);
			
			message.RequestId = requestId;
            
            var group = message.ItemsCount(realCount);
			foreach (Contract contract in contracts)
			{
				if (contract.Code.Length > 16)
				{
					// A contract that is too long is logged against the header wrapper and left
					// out of the message; the others are still sent.
					LoggerHelper.LogError(headerWrapper, "Контракт {0} имеет слишком длинное название, пропущен", contract.Code);
					continue;
				}
				
				var cg = group.Next();
				cg.ContractId = contract.Id;
				cg.SetCode(contract.Code.ToBytes(16));
				cg.SetExchange(contract.Exchange.ToBytes(16));
				cg.SetName(contract.Instrument.Name.ToBytes(64));
				cg.Type = (SbeInstrumentTypes)((sbyte)contract.Type);
				// The decimal values are sent as doubles, so they may lose precision.
				cg.TickSize = (double)contract.TickSize;
				cg.TickCost = (double)contract.TickCost;
				cg.MinLot = (double)contract.MinLot;
				cg.LotSize = (double)contract.LotSize;
				// A missing expiration is sent as -1 cast to ulong, which is ulong.MaxValue under
				// the default unchecked arithmetic; otherwise DateTime ticks are sent.
				cg.Expiration = (ulong)(contract.Expiration.HasValue ? contract.Expiration.Value.Ticks : -1);
			}

            headerWrapper.Encode(message);

			return message;
		}

		public static ISbeMessage CreateContractsDefinitionsMessage2(this ISbeMessageHeaderWrapper headerWrapper, long requestId, ICollection<Contract> contracts)
		{
			if (headerWrapper == null)
			{
				throw new ArgumentNullException("headerWrapper");
			}

			if (contracts == null)
			{
				throw new ArgumentNullException("contracts");
			}

			// The predicate must cover both skip checks in the loop (code and exchange up to 32
			// characters each); if it drifted from them, the group count would not match the
			// entries written. Each entry takes 177 bytes.
			var realCount = contracts.Count(c => c.Code.Length <= 32 && c.Exchange.Length <= 32);
			var buffer = new DirectBuffer(headerWrapper.HeaderSize + 8 + realCount * 177 + 4);

			ContractsDefinitionsMessage2 message = new ContractsDefinitionsMessage2();
			message.WrapForEncode(buffer, headerWrapper.HeaderSize);
			
			message.RequestId = requestId;
            
            var group = message.ItemsCount(realCount);
			foreach (Contract contract in contracts)
			{
				if (contract.Code.Length > 32)
				{
					LoggerHelper.LogError(headerWrapper, "Контракт {0} имеет слишком длинное название, пропущен", contract.Code);
					continue;
				}

				if (contract.Exchange.Length > 32)
				{
					LoggerHelper.LogError(headerWrapper, "Контракт {0} имеет слишком длинное название биржи, пропущен", contract.Code);
					continue;
				}
				
				var cg = group.Next();
				cg.ContractId = contract.Id;
				cg.SetCode(contract.Code.ToBytes(32));
				cg.SetExchange(contract.Exchange.ToBytes(32));
				cg.SetName(contract.Instrument.Name.ToBytes(64));
				cg.Type = (SbeInstrumentTypes)((sbyte)contract.Type);
				cg.TickSize = (double)contract.TickSize;
				cg.TickCost = (double)contract.TickCost;
				cg.MinLot = (double)contract.MinLot;
				cg.LotSize = (double)contract.LotSize;
				cg.Expiration = (ulong)(contract.Expiration.HasValue ? contract.Expiration.Value.Ticks : -1);
			}

            headerWrapper.Encode(message);

			return message;
		}

        public static ISbeMessage CreateContractsMessasge(this ISbeMessageHeaderWrapper headerWrapper, long requestId, ICollection<Contract> contracts)
		{
			if (headerWrapper == null)
			{
				throw new ArgumentNullException("headerWrapper");
			}

			if (contracts == null)
			{
				throw new ArgumentNullException("contracts");
			}

			// No filtering is done here: every contract is counted and written, at 56 bytes per
			// entry.
			var buffer = new DirectBuffer(headerWrapper.HeaderSize + 8 + contracts.Count * 56 + 4);

			ContractsMessage message = new ContractsMessage();
			message.WrapForEncode(buffer, headerWrapper.HeaderSize);
			
			message.RequestId = requestId;
            
            var group = message.ItemsCount(contracts.Count);
			foreach (Contract contract in contracts)
			{
				var cg = group.Next();
				cg.ContractId = contract.Id;
				cg.InstrumentId = contract.InstrumentId;
				cg.TickSize = (double)contract.TickSize;
				cg.TickCost = (double)contract.TickCost;
				cg.MinLot = (double)contract.MinLot;
				cg.LotSize = (double)contract.LotSize;
				cg.Expiration = (ulong)(contract.Expiration.HasValue ? contract.Expiration.Value.Ticks : -1);
			}

            headerWrapper.Encode(message);

			return message;
		}

		public static ISbeMessage CreateContractsRejectMessage(this ISbeMessageHeaderWrapper headerWrapper, long requestId, string error)
		{
			if (headerWrapper == null)
			{
				throw new ArgumentNullException("headerWrapper");
			}

			if (error == null)
			{
				throw new ArgumentNullException("error");
			}

			// The reason is always UnknownSymbol, whatever the error text says.
			ContractsRejectMessage message = new ContractsRejectMessage(headerWrapper.HeaderSize)
			{
				RequestId   = requestId,
				Reason      = SbeMarketDataRejectReasons.UnknownSymbol
			};
			message.SetText(error.ToBytes(180));
			
			headerWrapper.Encode(message);

			return message;
		}

        public static ISbeMessage CreateTradeMessasge(this ISbeMessageHeaderWrapper headerWrapper, Trade trade)
		{
			if (headerWrapper == null)
			{
				throw new ArgumentNullException("headerWrapper");
			}

			if (trade == null)
			{
				throw new ArgumentNullException("trade");
			}

			// A trade fits in a single fixed-size update; Time is sent as DateTime ticks, and Side
			// is copied by the numeric value of Direction.
			MarketDataUpdateSingleMessage message = new MarketDataUpdateSingleMessage(headerWrapper.HeaderSize)
			{
				Time        = (ulong)trade.Time.Ticks,
				Type        = SbeMarketDataTypes.Trade,
				ContractId  = trade.Contract.Id,
				Side        = (SbeSides)((byte)trade.Direction),
				Price       = (double)trade.Price,
				Volume      = (double)trade.Volume,
                Ecn         = (byte)trade.Ecn
            };
			
			headerWrapper.Encode(message);

			return message;
		}

		public static ISbeMessage CreateMarketDepthMessasge(this ISbeMessageHeaderWrapper headerWrapper, MarketDepth depth)
		{
			if (headerWrapper == null)
			{
				throw new ArgumentNullException("headerWrapper");
			}

			if (depth == null)
			{
				throw new ArgumentNullException("depth");
			}

			// Ask maps to Offer and any other type maps to Bid; Side is not set for depth updates.
			MarketDataUpdateSingleMessage message = new MarketDataUpdateSingleMessage(headerWrapper.HeaderSize)
			{
				Time        = (ulong)depth.Time.Ticks,
				Type        = depth.Type == MarketDataTypes.Ask ? SbeMarketDataTypes.Offer : SbeMarketDataTypes.Bid,
				ContractId  = depth.Contract.Id,
				Price       = (double)depth.Price,
				Volume      = (double)depth.Volume,
                Ecn         = (byte)depth.Ecn
			};

			headerWrapper.Encode(message);

			return message;
		}

		public static ISbeMessage CreateMarketDepthsMessasge(this ISbeMessageHeaderWrapper headerWrapper, Contract contract, ICollection<MarketDepth> depths)
		{
			if (headerWrapper == null)
			{
				throw new ArgumentNullException("headerWrapper");
			}

			if (contract == null)
			{
				throw new ArgumentNullException("contract");
			}

			if (depths == null)
			{
				throw new ArgumentNullException("depths");
			}

			// 16 fixed bytes + 19 per entry + 4 for the group header; 10 levels with a 1-byte
			// header: 1 + 16 + 190 + 4 = 211.
			var realCount = depths.Count;
			var buffer    = new DirectBuffer(headerWrapper.HeaderSize + 16 + realCount * 19 + 4);

			MarketDataUpdateMessage message = new MarketDataUpdateMessage();
			message.WrapForEncode(buffer, headerWrapper.HeaderSize);

			// The timestamp is the local time when the message is built, not a time taken from the
			// depth entries.
			message.Time       = (ulong)System.DateTime.Now.Ticks;
			message.ContractId = contract.Id;
            
			var group = message.EntriesCount(realCount);
			foreach (MarketDepth depth in depths)
			{
				var cg   = group.Next();
				cg.Price  = (double)depth.Price;
				cg.Volume = (double)depth.Volume;				
				// Every entry is sent with action New, whatever the earlier state of the book.
				cg.Action = SbeMarketDataUpdateActions.New;
				cg.Type   = depth.Type == MarketDataTypes.Ask ? SbeMarketDataTypes.Offer : SbeMarketDataTypes.Bid;
                cg.Ecn    = (byte)depth.Ecn;
			}

            headerWrapper.Encode(message);

			return message;
		}
    }
}
