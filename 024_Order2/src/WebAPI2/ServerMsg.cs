/*
 * Defines the protobuf-net contract for one message sent from server to client: an envelope whose
 * members each carry a different kind of result, report or status. Session-level replies such as
 * logon, session restore, logoff, password change, ping and pong use tags 100 to 112. Trading,
 * market data, historical, account and other reports use tags 1 to 23. Singular members are plain
 * get/set references that stay null when absent. Repeated members are get-only lists created with
 * the object, which protobuf-net fills by adding to them. Fields with tags not declared here are
 * kept in an extension object rather than dropped.
 */
using ProtoBuf;
using System.Collections.Generic;
using Utils.Common;

namespace WebAPI2
{
    /// <summary>
    /// Only members marked with ProtoMember below take part in serialization; the tag number, not
    /// the order of declaration, identifies each one on the wire.
    /// </summary>
    [ProtoContract]
    public class ServerMsg : IExtensible
    {
        /// <summary>
        /// Stores fields whose tags this class does not declare; it stays null until
        /// GetExtensionObject is asked to create it.
        /// </summary>
        private IExtension extensionObject;
        /// <summary>
        /// Singular message fields start null, and null means the member is absent, so protobuf-net
        /// writes nothing for it.
        /// </summary>
        private UserSession2.LogonResult logonResultField;
        private UserSession2.RestoreOrJoinSessionResult restoreOrJoinSessionResultField;
        /// <summary>
        /// Each list field is readonly and created here, so it is never null and keeps the same
        /// instance for the object's lifetime; emptying one means calling Clear on it.
        /// </summary>
        private readonly List<UserSession2.ConcurrentConnectionJoin> concurrentConnectionJoinResultsField = new List<UserSession2.ConcurrentConnectionJoin>();
        private UserSession2.LoggedOff loggedOffField;
        private UserSession2.PasswordChangeResult passwordChangeResultField;
        private readonly List<UserSession2.UserMessage> userMessagesField = new List<UserSession2.UserMessage>();
        private readonly List<UserSession2.ObtainDemoCredentialsResult> obtainDemoCredentialsResultsField = new List<UserSession2.ObtainDemoCredentialsResult>();
        private readonly List<UserSession2.UserSessionStateResult> userSessionStateResultsField = new List<UserSession2.UserSessionStateResult>();
        private UserSession2.Ping pingField;
        private UserSession2.Pong pongField;
        private UserSession2.LogonRoutineServer logonRoutineServerField;
        private UserSession2.PasswordChangeRoutineServer passwordChangeRoutineServerField;
        private readonly List<UserSession2.SetCollapsingLevelResult> setCollapsingLevelResultsField = new List<UserSession2.SetCollapsingLevelResult>();
        private readonly List<InformationReport> informationReportsField = new List<InformationReport>();
        private readonly List<Order2.OrderRequestReject> orderRequestRejectsField = new List<Order2.OrderRequestReject>();
        private readonly List<TradeRouting2.TradeSubscriptionStatus> tradeSubscriptionStatusesField = new List<TradeRouting2.TradeSubscriptionStatus>();
        private readonly List<TradeRouting2.TradeSnapshotCompletion> tradeSnapshotCompletionsField = new List<TradeRouting2.TradeSnapshotCompletion>();
        private readonly List<Order2.OrderStatus> orderStatusesField = new List<Order2.OrderStatus>();
        private readonly List<TradeRouting2.PositionStatus> positionStatusesField = new List<TradeRouting2.PositionStatus>();
        private readonly List<TradeRouting2.CollateralStatus> collateralStatusesField = new List<TradeRouting2.CollateralStatus>();
        private readonly List<MarketData2.MarketDataSubscriptionStatus> marketDataSubscriptionStatusesField = new List<MarketData2.MarketDataSubscriptionStatus>();
        private readonly List<MarketData2.RealTimeMarketData> realTimeMarketDataField = new List<MarketData2.RealTimeMarketData>();
        private readonly List<UserAttribute2.ReadUserAttributeResult> readUserAttributeResultsField = new List<UserAttribute2.ReadUserAttributeResult>();
        private readonly List<UserAttribute2.ModifyUserAttributeResult> modifyUserAttributeResultsField = new List<UserAttribute2.ModifyUserAttributeResult>();
        private readonly List<Historical2.TimeAndSalesReport> timeAndSalesReportsField = new List<Historical2.TimeAndSalesReport>();
        private readonly List<Historical2.TimeBarReport> timeBarReportsField = new List<Historical2.TimeBarReport>();
        private readonly List<Historical2.VolumeProfileReport> volumeProfileReportsField = new List<Historical2.VolumeProfileReport>();
        private readonly List<Historical2.NonTimedBarReport> nonTimedBarReportsField = new List<Historical2.NonTimedBarReport>();
        private readonly List<Rules1.RuleResult> ruleResultsField = new List<Rules1.RuleResult>();
        private readonly List<AccountAuthorization2.AccountLogonResult> accountLogonResultsField = new List<AccountAuthorization2.AccountLogonResult>();
        private readonly List<AccountAuthorization2.AccountPasswordChangeResult> accountPasswordChangeResultsField = new List<AccountAuthorization2.AccountPasswordChangeResult>();
        private readonly List<AccountAuthorization2.AccountLogoffResult> accountLogoffResultsField = new List<AccountAuthorization2.AccountLogoffResult>();
        private readonly List<MetadataAdmin2.MetadataAdminResult> metadataAdminResultsField = new List<MetadataAdmin2.MetadataAdminResult>();
        private readonly List<Otc1.OtcReport> otcReportsField = new List<Otc1.OtcReport>();
        private readonly List<MarketData2.RFQReport> rfqReportsField = new List<MarketData2.RFQReport>();
        private readonly List<MarketData2.OptionCalculationReport> optionCalculationReportsField = new List<MarketData2.OptionCalculationReport>();

        /// <summary>
        /// Formatting is delegated to the ReflectionToString extension method from Utils.Common, so
        /// the output shape is decided there.
        /// </summary>
        public override string ToString()
            => this.ReflectionToString();

        /// <summary>
        /// This is implemented explicitly, so it is reachable only through IExtensible.
        /// Extensible.GetExtensionObject returns the stored extension, creates and stores one
        /// through the ref argument when createIfMissing is true, and otherwise may return null.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);

        /// <summary>
        /// Tag 100 opens the session range, and the tags that follow count upward from it.
        /// </summary>
        [ProtoMember(100, Name = "logon_result")]
        public UserSession2.LogonResult LogonResult
        {
            get
            {
                return this.logonResultField;
            }
            set
            {
                // The setter does no checks, and nothing in this class stops several singular
                // members from being set on one message; each non-null member is written.
                this.logonResultField = value;
            }
        }

        /// <summary>
        /// 0x65 is 101; the hex and decimal literals mix, but the values run on consecutively from
        /// 100.
        /// </summary>
        [ProtoMember(0x65, Name = "restore_or_join_session_result")]
        public UserSession2.RestoreOrJoinSessionResult RestoreOrJoinSessionResult
        {
            get
            {
                return this.restoreOrJoinSessionResultField;
            }
            set
            {
                this.restoreOrJoinSessionResultField = value;
            }
        }

        /// <summary>
        /// 0x6f is 111, even though it is declared third. Because there is no setter, protobuf-net
        /// adds decoded items to this existing list instead of replacing it.
        /// </summary>
        [ProtoMember(0x6f, Name = "concurrent_connection_join_results")]
        public List<UserSession2.ConcurrentConnectionJoin> ConcurrentConnectionJoinResults
        {
            get
            {
                return this.concurrentConnectionJoinResultsField;
            }
        }

        /// <summary>
        /// 0x66 is 102.
        /// </summary>
        [ProtoMember(0x66, Name = "logged_off")]
        public UserSession2.LoggedOff LoggedOff
        {
            get
            {
                return this.loggedOffField;
            }
            set
            {
                this.loggedOffField = value;
            }
        }

        /// <summary>
        /// 0x67 is 103.
        /// </summary>
        [ProtoMember(0x67, Name = "password_change_result")]
        public UserSession2.PasswordChangeResult PasswordChangeResult
        {
            get
            {
                return this.passwordChangeResultField;
            }
            set
            {
                this.passwordChangeResultField = value;
            }
        }

        /// <summary>
        /// 0x68 is 104. An empty list writes nothing, so a receiver cannot tell an empty list from
        /// an absent one.
        /// </summary>
        [ProtoMember(0x68, Name = "user_messages")]
        public List<UserSession2.UserMessage> UserMessages
        {
            get
            {
                return this.userMessagesField;
            }
        }

        /// <summary>
        /// 0x69 is 105.
        /// </summary>
        [ProtoMember(0x69, Name = "obtain_demo_credentials_results")]
        public List<UserSession2.ObtainDemoCredentialsResult> ObtainDemoCredentialsResults
        {
            get
            {
                return this.obtainDemoCredentialsResultsField;
            }
        }

        /// <summary>
        /// 0x6a is 106.
        /// </summary>
        [ProtoMember(0x6a, Name = "user_session_state_results")]
        public List<UserSession2.UserSessionStateResult> UserSessionStateResults
        {
            get
            {
                return this.userSessionStateResultsField;
            }
        }

        /// <summary>
        /// 0x6b is 107; Ping and Pong are separate members with tags 107 and 108, so either or both
        /// can be present.
        /// </summary>
        [ProtoMember(0x6b, Name = "ping")]
        public UserSession2.Ping Ping
        {
            get
            {
                return this.pingField;
            }
            set
            {
                this.pingField = value;
            }
        }

        [ProtoMember(0x6c, Name = "pong")]
        public UserSession2.Pong Pong
        {
            get
            {
                return this.pongField;
            }
            set
            {
                this.pongField = value;
            }
        }

        /// <summary>
        /// 0x6d is 109, and the next member takes 110 in decimal.
        /// </summary>
        [ProtoMember(0x6d, Name = "logon_routine_server")]
        public UserSession2.LogonRoutineServer LogonRoutineServer
        {
            get
            {
                return this.logonRoutineServerField;
            }
            set
            {
                this.logonRoutineServerField = value;
            }
        }

        [ProtoMember(110, Name = "password_change_routine_server")]
        public UserSession2.PasswordChangeRoutineServer PasswordChangeRoutineServer
        {
            get
            {
                return this.passwordChangeRoutineServerField;
            }
            set
            {
                this.passwordChangeRoutineServerField = value;
            }
        }

        /// <summary>
        /// 0x70 is 112, the highest tag in the session range.
        /// </summary>
        [ProtoMember(0x70, Name = "set_collapsing_level_results")]
        public List<UserSession2.SetCollapsingLevelResult> SetCollapsingLevelResults
        {
            get
            {
                return this.setCollapsingLevelResultsField;
            }
        }

        /// <summary>
        /// Tag 1 starts the low range. In protobuf encoding, tags 1 to 15 need a one-byte field
        /// key, and tags 16 and above need two bytes.
        /// </summary>
        [ProtoMember(1, Name = "information_reports")]
        public List<InformationReport> InformationReports
        {
            get
            {
                return this.informationReportsField;
            }
        }

        [ProtoMember(2, Name = "order_request_rejects")]
        public List<Order2.OrderRequestReject> OrderRequestRejects
        {
            get
            {
                return this.orderRequestRejectsField;
            }
        }

        [ProtoMember(3, Name = "trade_subscription_statuses")]
        public List<TradeRouting2.TradeSubscriptionStatus> TradeSubscriptionStatuses
        {
            get
            {
                return this.tradeSubscriptionStatusesField;
            }
        }

        [ProtoMember(4, Name = "trade_snapshot_completions")]
        public List<TradeRouting2.TradeSnapshotCompletion> TradeSnapshotCompletions
        {
            get
            {
                return this.tradeSnapshotCompletionsField;
            }
        }

        [ProtoMember(5, Name = "order_statuses")]
        public List<Order2.OrderStatus> OrderStatuses
        {
            get
            {
                return this.orderStatusesField;
            }
        }

        [ProtoMember(6, Name = "position_statuses")]
        public List<TradeRouting2.PositionStatus> PositionStatuses
        {
            get
            {
                return this.positionStatusesField;
            }
        }

        [ProtoMember(7, Name = "collateral_statuses")]
        public List<TradeRouting2.CollateralStatus> CollateralStatuses
        {
            get
            {
                return this.collateralStatusesField;
            }
        }

        [ProtoMember(8, Name = "market_data_subscription_statuses")]
        public List<MarketData2.MarketDataSubscriptionStatus> MarketDataSubscriptionStatuses
        {
            get
            {
                return this.marketDataSubscriptionStatusesField;
            }
        }

        /// <summary>
        /// The property name differs from its field name and from the declared Name, but only tag 9
        /// identifies it on the wire.
        /// </summary>
        [ProtoMember(9, Name = "real_time_market_data")]
        public List<MarketData2.RealTimeMarketData> RealTimeMarketDatas
        {
            get
            {
                return this.realTimeMarketDataField;
            }
        }

        [ProtoMember(10, Name = "read_user_attribute_results")]
        public List<UserAttribute2.ReadUserAttributeResult> ReadUserAttributeResults
        {
            get
            {
                return this.readUserAttributeResultsField;
            }
        }

        [ProtoMember(11, Name = "modify_user_attribute_results")]
        public List<UserAttribute2.ModifyUserAttributeResult> ModifyUserAttributeResults
        {
            get
            {
                return this.modifyUserAttributeResultsField;
            }
        }

        [ProtoMember(12, Name = "time_and_sales_reports")]
        public List<Historical2.TimeAndSalesReport> TimeAndSalesReports
        {
            get
            {
                return this.timeAndSalesReportsField;
            }
        }

        [ProtoMember(13, Name = "time_bar_reports")]
        public List<Historical2.TimeBarReport> TimeBarReports
        {
            get
            {
                return this.timeBarReportsField;
            }
        }

        [ProtoMember(14, Name = "volume_profile_reports")]
        public List<Historical2.VolumeProfileReport> VolumeProfileReports
        {
            get
            {
                return this.volumeProfileReportsField;
            }
        }

        /// <summary>
        /// 0x13 is 19, yet it is declared between tags 14 and 15. Tags 16 to 18 belong to the
        /// account results below, and tags 20 to 23 follow them.
        /// </summary>
        [ProtoMember(0x13, Name = "non_timed_bar_reports")]
        public List<Historical2.NonTimedBarReport> NonTimedBarReports
        {
            get
            {
                return this.nonTimedBarReportsField;
            }
        }

        [ProtoMember(15, Name = "rule_results")]
        public List<Rules1.RuleResult> RuleResults
        {
            get
            {
                return this.ruleResultsField;
            }
        }

        /// <summary>
        /// 0x10 is 16, the first tag here whose field key takes two bytes.
        /// </summary>
        [ProtoMember(0x10, Name = "account_logon_results")]
        public List<AccountAuthorization2.AccountLogonResult> AccountLogonResults
        {
            get
            {
                return this.accountLogonResultsField;
            }
        }

        /// <summary>
        /// 0x11 is 17.
        /// </summary>
        [ProtoMember(0x11, Name = "account_password_change_results")]
        public List<AccountAuthorization2.AccountPasswordChangeResult> AccountPasswordChangeResults
        {
            get
            {
                return this.accountPasswordChangeResultsField;
            }
        }

        /// <summary>
        /// 0x12 is 18.
        /// </summary>
        [ProtoMember(0x12, Name = "account_logoff_results")]
        public List<AccountAuthorization2.AccountLogoffResult> AccountLogoffResults
        {
            get
            {
                return this.accountLogoffResultsField;
            }
        }

        [ProtoMember(20, Name = "metadata_admin_results")]
        public List<MetadataAdmin2.MetadataAdminResult> MetadataAdminResults
        {
            get
            {
                return this.metadataAdminResultsField;
            }
        }

        /// <summary>
        /// 0x15 is 21.
        /// </summary>
        [ProtoMember(0x15, Name = "otc_reports")]
        public List<Otc1.OtcReport> OtcReports
        {
            get
            {
                return this.otcReportsField;
            }
        }

        /// <summary>
        /// 0x16 is 22.
        /// </summary>
        [ProtoMember(0x16, Name = "rfq_reports")]
        public List<MarketData2.RFQReport> RfqReports
        {
            get
            {
                return this.rfqReportsField;
            }
        }

        /// <summary>
        /// 0x17 is 23, the highest tag in the low range.
        /// </summary>
        [ProtoMember(0x17, Name = "option_calculation_reports")]
        public List<MarketData2.OptionCalculationReport> OptionCalculationReports
        {
            get
            {
                return this.optionCalculationReportsField;
            }
        }
    }
}
