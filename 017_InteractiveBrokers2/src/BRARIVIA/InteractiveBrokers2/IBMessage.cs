/*
 * Defines a minimal message object whose only data is a kind tag naming which Interactive Brokers
 * event it represents; its text form is that tag's name.
 */
namespace BRARIVIA.InteractiveBrokers2
{
    /// <summary>
    /// Interactive Brokers message.
    /// </summary>
    public class IbMessage
    {
        /// <summary>
        /// Interactive Brokers message type.
        /// </summary>
        public enum MessageTypes
        {
            /// <summary>
            /// No explicit values are given, so members number from zero in order; ErrorException
            /// is 0 and is what a new IbMessage reports until MessageType is set.
            /// </summary>
            ErrorException,
            ErrorString,
            ErrorCode,
            NextValidId,
            ManagedAccounts,
            ConnectionClosed,
            AccountSummary,
            UpdateAccountValue,
            OrderStatus,
            OpenOrder,
            OpenOrderEnd,
            ContractDetails,
            ContractDetailsEnd,
            ExecDetails,
            ExecDetailsEnd,
            UpdateMktDepth,
            Position,
            PositionEnd,
            ReceiveFa,
            TickByTickAllLast,
            TickByTickBidAsk,
            AccountSummaryEnd,
            PortfolioPnL,
            PositionPnL,
            CompletedOrder,
            CompletedOrdersEnd,
            Connected
        }

        /// <summary>
        /// Приходящий сообщения с IB.
        /// </summary>
        public MessageTypes MessageType { get; set; }

        public override string ToString()
        {
            return $"{MessageType}";
        }
    }
}
