/*
 * Turns funding-credit arrays into Snapshot and Update records by fixed position. Indexes 0 to 7,
 * 11 to 16, 18, 20 and 21 are read, and 8, 9, 10, 17 and 19 are skipped. Both converters use the
 * same layout and differ only in the record type they build.
 */
namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.FundingCredits
{
    using Newtonsoft.Json.Linq;

    internal class ConverterSnapshot : RecordConverter<Snapshot>
    {
        /// <summary>
        /// The timestamps are nullable, so a JSON null yields null. The other casts need a value,
        /// and an array shorter than 22 entries fails on indexing. Flags stays a raw JToken. A flag
        /// is true only when it is exactly 1, so 1 gives true and 0 or 2 give false.
        /// </summary>
        public override object CreateRecord(JArray array) => new Snapshot
        {
            Id = (long)array[0],
            Symbol = (string)array[1],
            Side = (string)array[2],
            MtsCreated = (long?)array[3],
            MtsUpdate = (long?)array[4],
            Amount = (decimal)array[5],
            Flags = array[6],
            Status = (string)array[7],
            Rate = (decimal)array[11],
            Period = (int)array[12],
            MtsOpening = (long?)array[13],
            MtsLastPayout = (long?)array[14],
            Notify = (int)array[15] == 1,
            Hidden = (int)array[16] == 1,
            Renew = (int)array[18] == 1,
            NoClose = (int)array[20] == 1,
            PositionPair = (string)array[21]

        };
    }

    internal class ConverterUpdate : RecordConverter<Update>
    {
        /// <summary>
        /// Mirrors ConverterSnapshot index for index, so a change to either layout must be made in
        /// both.
        /// </summary>
        public override object CreateRecord(JArray array) => new Update
        {
            Id = (long)array[0],
            Symbol = (string)array[1],
            Side = (string)array[2],
            MtsCreated = (long?)array[3],
            MtsUpdate = (long?)array[4],
            Amount = (decimal)array[5],
            Flags = array[6],
            Status = (string)array[7],
            Rate = (decimal)array[11],
            Period = (int)array[12],
            MtsOpening = (long?)array[13],
            MtsLastPayout = (long?)array[14],
            Notify = (int)array[15] == 1,
            Hidden = (int)array[16] == 1,
            Renew = (int)array[18] == 1,
            NoClose = (int)array[20] == 1,
            PositionPair = (string)array[21]

        };
    }
}
