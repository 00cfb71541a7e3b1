/*
 * Defines a fixed set of replication streams as static instances, each with a group id, a name, a
 * scheme name defaulting to "CustReplScheme", a scheme file name built as the name plus ".ini" and
 * a mode defaulting to SnapshotOnline. Only this class can create instances, but SchemeName,
 * SchemeFileName, GroupId and Mode have public setters. Changing one of these properties on a
 * shared static stream is therefore seen by every user of that instance.
 */
namespace BRARIVIA.Plaza2.Schemas
{
    public class Stream
    {
        /// <summary>
        /// Name is fixed by the constructor; unlike the other properties it has no setter.
        /// </summary>
        private readonly string _name;

        public string Name => _name;

        /// <summary>
        /// Group ids repeat across streams: group 1 covers fut_trade, pos, part and VM, so GroupId
        /// alone does not identify a stream.
        /// </summary>
        public static readonly Stream FortsTrade = new Stream(1, "fut_trade");
        public static readonly Stream FortsDeals = new Stream(3, "deal_info");
        /// <summary>
        /// FortsOrdLog and FortsOrderBook share group 5 but have different names, and so different
        /// scheme files.
        /// </summary>
        public static readonly Stream FortsOrdLog = new Stream(5, "OrdLog");
        public static readonly Stream FortsOrderBook = new Stream(5, "orders_info");
        public static readonly Stream FortsCommon = new Stream(2, "common_info");
        public static readonly Stream FortsPos = new Stream(1, "pos");
        public static readonly Stream FortsPart = new Stream(1, "part");
        public static readonly Stream FortsRefData = new Stream(2, "ref_data");
        public static readonly Stream FortsVm = new Stream(1, "VM");
        public static readonly Stream FortsAggr5 = new Stream(4, "aggr5");
        public static readonly Stream FortsAggr20 = new Stream(4, "aggr20");
        public static readonly Stream FortsAggr50 = new Stream(4, "aggr50");
        public static readonly Stream McxInfo = new Stream(2, "mcx.info");
        public static readonly Stream McxAggr = new Stream(4, "mcx.aggr");
        public static readonly Stream McxCommon = new Stream(2, "mcx.common");
        public static readonly Stream McxTrade = new Stream(3, "mcx.trade");
        public static readonly Stream McxCcInfo = new Stream(2, "mcx_cc.info");
        public static readonly Stream McxCcCommon = new Stream(2, "mcx_cc.common");
        public static readonly Stream McxCcAggr = new Stream(4, "mcx_cc.aggr");
        public static readonly Stream McxCcTrade = new Stream(3, "mcx_cc.trade");

        private string _schemeName;
        private string _schemeFileName;
        private int _groupId;
        private StreamMode _mode;

        /// <summary>
        /// Private, so the static fields above are the only instances; group id and name are
        /// required, while scheme and mode fall back to their defaults.
        /// </summary>
        private Stream(
            int groupId,
            string name,
            string schemeName = "CustReplScheme",
            StreamMode mode = StreamMode.SnapshotOnline)
        {
            GroupId = groupId;
            _name = name;
            SchemeName = schemeName;
            // For example "aggr5" gives "aggr5.ini"; setting SchemeFileName later replaces this
            // value and leaves Name unchanged.
            SchemeFileName = name + ".ini";
            Mode = mode;
        }

        public string SchemeName
        {
            get => _schemeName;
            set => _schemeName = value;
        }

        public string SchemeFileName
        {
            get => _schemeFileName;
            set => _schemeFileName = value;
        }

        public int GroupId
        {
            get => _groupId;
            set => _groupId = value;
        }

        public StreamMode Mode
        {
            get => _mode;
            set => _mode = value;
        }
    }
}
