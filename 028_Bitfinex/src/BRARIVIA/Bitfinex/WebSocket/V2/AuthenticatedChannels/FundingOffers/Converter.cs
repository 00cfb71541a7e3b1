/*
 * Builds FundingOffers Snapshot and Update objects from one positional JArray record, using a
 * fixed index map shared by both converters. The layout differs from the FundingLoans map: there
 * is no Side, and AmountOrig and Type follow Amount. Indexes 7, 8, 11 to 13 and 18 are skipped.
 */
namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.FundingOffers
{
    using Newtonsoft.Json.Linq;

    internal class ConverterSnapshot:
        RecordConverter<Snapshot>
    {
        #region Overrides of RecordConverter<Snapshot>

        public override object CreateRecord(JArray array)
        {
            var result = new Snapshot();
            // Index 20 is the highest read, so an array with fewer than 21 elements throws, and a
            // null element throws on the long, decimal or int casts.
            result.Id = (long)array[0];
            result.Symbol = (string)array[1];
            result.MtsCreated = (long)array[2];
            result.MsgUpdated = (long)array[3];
            result.Amount = (decimal)array[4];
            result.AmountOrig = (decimal)array[5];
            result.Type = (string)array[6];
            result.Flags = array[9];
            result.Status = (string)array[10];
            result.Rate = (decimal)array[14];
            result.Period = (int)array[15];
            // Each flag is true only when the element equals exactly 1.
            result.Notify = (int)array[16] == 1;
            result.Hidden = (int)array[17] == 1;
            result.Renew = (int)array[19] == 1;
            result.RateReal = (decimal)array[20];

            return result;
        }

        #endregion
    }

    internal class ConverterUpdate:
        RecordConverter<Update>
    {
        #region Overrides of RecordConverter<Update>

        public override object CreateRecord(JArray array)
        {
            // Mirrors the snapshot converter index for index, so keep the two in step when the
            // layout changes.
            var result = new Update();
            result.Id = (long)array[0];
            result.Symbol = (string)array[1];
            result.MtsCreated = (long)array[2];
            result.MsgUpdated = (long)array[3];
            result.Amount = (decimal)array[4];
            result.AmountOrig = (decimal)array[5];
            result.Type = (string)array[6];
            result.Flags = array[9];
            result.Status = (string)array[10];
            result.Rate = (decimal)array[14];
            result.Period = (int)array[15];
            result.Notify = (int)array[16] == 1;
            result.Hidden = (int)array[17] == 1;
            result.Renew = (int)array[19] == 1;
            result.RateReal = (decimal)array[20];

            return result;
        }

        #endregion
    }
}
