/*
 * Builds FundingLoans Snapshot and Update objects from one positional JArray record, reading each
 * property from a fixed index. Both converters use the same index map, so a change to the wire
 * layout must be made in both. Indexes 8 to 10 and 17 are never read, and Insure is never
 * assigned, so it stays false.
 */
namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.FundingLoans
{
    using Newtonsoft.Json.Linq;

    internal class ConverterSnapshot:
        RecordConverter<Snapshot>
    {
        #region Overrides of RecordConverter<Snapshot>

        public override object CreateRecord(JArray array)
        {
            var result = new Snapshot();
            // Index 20 is read, so an array shorter than 21 elements throws, and the explicit
            // JToken casts to long, decimal or int also throw on a null element.
            result.Id = (long)array[0];
            result.Symbol = (string)array[1];
            result.Side = (string)array[2];
            result.MtsCreated = (long)array[3];
            result.MtsUpdate = (long)array[4];
            result.Amount = (decimal)array[5];
            // Keeps the raw JToken rather than converting it, so callers see the flags in their
            // JSON form.
            result.Flags = array[6];
            result.Status = (string)array[7];
            result.Rate = (decimal)array[11];
            result.Period = (int)array[12];
            result.MtsOpening = (long)array[13];
            result.MtsLastPayout = (long)array[14];
            // Only an exact 1 yields true, so 0, 2 or any other integer gives false.
            result.Notify = (int)array[15] == 1;
            result.Hidden = (int)array[16] == 1;
            result.Renew = (int)array[18] == 1;
            result.RateReal = (decimal)array[19];
            result.NoClose = (int)array[20] == 1;

            return result;
        }

        #endregion
    }

    internal class ConverterUpdate:
        RecordConverter<Update>
    {
        #region Overrides of RecordConverter<Update>

        /// <summary>
        /// Uses the same index map as the snapshot converter, and only the created type differs.
        /// </summary>
        public override object CreateRecord(JArray array)
        {
            var result = new Update();
            result.Id = (long)array[0];
            result.Symbol = (string)array[1];
            result.Side = (string)array[2];
            result.MtsCreated = (long)array[3];
            result.MtsUpdate = (long)array[4];
            result.Amount = (decimal)array[5];
            result.Flags = array[6];
            result.Status = (string)array[7];
            result.Rate = (decimal)array[11];
            result.Period = (int)array[12];
            result.MtsOpening = (long)array[13];
            result.MtsLastPayout = (long)array[14];
            result.Notify = (int)array[15] == 1;
            result.Hidden = (int)array[16] == 1;
            result.Renew = (int)array[18] == 1;
            result.RateReal = (decimal)array[19];
            result.NoClose = (int)array[20] == 1;

            return result;
        }

        #endregion
    }
}
