    /*
     * Carries the parameters of one aggressive-trades request on top of the base request id: an
     * instrument, a begin and end time window, an integer Luft and a From/To time-of-day pair, all
     * set only by the constructor.
     */
    using System;

    using Utils.Common.Attributes;

    namespace SyveFen
    {
        public class AgressiveTradesRequest : Request
        {
            public IInstrument Instrument;
            public DateTime BeginTime;
            public DateTime EndTime;
            public int Luft;
            public TimeSpan From;
            public TimeSpan To;

            public AgressiveTradesRequest(IInstrument instrument, int requestID, DateTime beginTime, DateTime endTime, int luft, TimeSpan from, TimeSpan to) : base(requestID)
            {
                Instrument = instrument;
                BeginTime = beginTime;
                EndTime = endTime;
                Luft = luft;
                From = from;
                To = to;
            }

            /// <summary>
            /// Only the id and the time window appear in the text; the instrument, Luft and From/To
            /// are left out.
            /// </summary>
            public override string ToString()
            {
                return string.Format("Request {0}, BeginTime={1}, EndTime={2}", Id, BeginTime, EndTime);
            }
        }
    }
