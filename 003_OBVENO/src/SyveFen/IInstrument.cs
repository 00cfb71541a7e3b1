/*
 * Describes a tradable instrument to the rest of the program: its identity and pricing metadata,
 * live feeds of ticks, depth and big trades, and requests for big trades over a day or a time
 * range. History answers arrive through events carrying an int id, so one instrument can serve
 * many requesters at once, and Receiver keeps only those matching its own id. Reference candles
 * for the contract and for the current and previous day, week and month are exposed as properties.
 */
using System;
using System.Collections.Generic;
using OBVENO.DataFeedsCore;
using OBVENO.Types;
using BRARIVIA.Core.Models;
using BigTrade = OBVENO.Types.BigTrade;

namespace SyveFen
{
    public interface IInstrument
    {
        event Action<List<Tick>> OnNewTick;
        event Action<List<OBVENOMarketDepthEventArgs>> OnNewDepthData;
        event Action<List<BigTrade>> OnNewBigTrades;
        event Action<BigTrade> OnUpdateBigTrade;
        /// <summary>
        /// The int argument names the requester a result belongs to; Receiver compares it with its
        /// ID.
        /// </summary>
        event Action<List<Candle>, int> OnHistoryCandles;
        event Action<Candle, int> OnAllPrice;
        event Action<List<BigTrade>, int> OnHistoryBigTrades;
        event Action<DateTime, int> OnIntermediateResult;

        int WindowsUsedDom { get; set; }
        DomManager Dom { get; }
        OBVENO.DataFeedsCore.Exchange Exchange { get; set; }
        /// <summary>
        /// A second exchange type, from the core models, read-only, beside the read-write
        /// data-feeds one.
        /// </summary>
        BRARIVIA.Core.Models.Exchange CoreExchange { get;}
        int Digits { get; set; }

        void GetTodayBigTrades(DateTime date, int receiverId);

        void GetBigTrades(DateTime from, DateTime to, int requestId, decimal minvol, decimal maxVol);

        Candle Contract { get;}
        Candle CurrDay { get;}
        Candle CurrMonth { get;}
        Candle CurrWeek { get;}
        Candle LastDay { get;}
        Candle LastMonth { get;}
        Candle LastWeek { get;}

        bool IsRussianInstrument { get;}

        string Name { get;}
        OBVENO.DataFeedsCore.SecType SecurityType { get;}
        InstrumentType InstrumentType { get;}
        SymbolType Type { get;}
        string Class { get;}
        int DefaultScale { get;}
        string UniqueName { get;}
        /// <summary>
        /// TickSize is a double while TickCost is a decimal, so mixing them needs a conversion.
        /// </summary>
        double TickSize { get; set; }

        decimal TickCost { get; set; }
    }
}
