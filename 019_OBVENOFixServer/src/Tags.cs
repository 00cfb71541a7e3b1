namespace OBVENO.FixServer
{
    /// <summary>
    /// The codes the server writes into its position reports, as the FIX connector reads them
    /// (PosAmtType for an account, PosType for a position), and the security types of the
    /// accounts. OrdType and NoMDEntryTypes are FIX's tags: this class stands before
    /// QuickFix.Fields.Tags in the server's namespace.
    /// </summary>
    public static class Tags
    {
        public const int OrdType = QuickFix.Fields.Tags.OrdType;
        public const int NoMDEntryTypes = QuickFix.Fields.Tags.NoMDEntryTypes;

        public const string SecurityType_CFD = "CFD";
        public const string SecurityType_FUT = "FUT";

        public const string PtBalance = "CASH";
        public const string PtClosedPnL = "CBPL";
        public const string PtOpenPnL = "OPYP";
        public const string PtCommission = "CRES";
        public const string PtBlockedMargin = "PFMD";
        public const string PtBalancePower = "OPBP";
        public const string PtLeverage = "LEVG";

        public const string PosQty = "TQPP";
        public const string PosStart = "SOD";
        public const string PosPnL = "RPNL";
        public const string PosPnL2 = "UPNL";
        public const string PosAvgPx = "AVGP";
    }

    /// <summary>FIX's tags, under a name that does not meet QuickFix.Fields.Tags where both are imported.</summary>
    public static class FixTags
    {
        public const int MsgType = QuickFix.Fields.Tags.MsgType;
        public const int SenderCompID = QuickFix.Fields.Tags.SenderCompID;
        public const int TargetCompID = QuickFix.Fields.Tags.TargetCompID;
    }
}
