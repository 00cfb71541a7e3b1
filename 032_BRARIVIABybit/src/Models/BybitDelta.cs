/*
 * A generic change set that holds items of type T to delete, update and insert, plus a transaction
 * time value read from JSON. ToString summarises all four, formatting the arrays with
 * ArrayToString.
 */
using Newtonsoft.Json;
using Utils.Common;

namespace BRARIVIA.Bybit.Models
{
    public class BybitDelta<T>
    {
        [JsonProperty("delete")]
        public T[] Delete { get; set; }

        [JsonProperty("update")]
        public T[] Update { get; set; }

        [JsonProperty("insert")]
        public T[] Insert { get; set; }

        [JsonProperty("transactTimeE6")]
        public long TransactTimeE6 { get; set; }

        public override string ToString() =>
            $"{nameof(Delete)}: '{Delete.ArrayToString()}', " +
            $"{nameof(Update)}: '{Update.ArrayToString()}', " +
            $"{nameof(Insert)}: '{Insert.ArrayToString()}', " +
            $"{nameof(TransactTimeE6)}: '{TransactTimeE6}'";
    }
}
