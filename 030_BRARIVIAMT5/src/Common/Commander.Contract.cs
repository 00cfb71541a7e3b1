using System;
using StockSharp.Algo.Server;
using StockSharp.Messages;

namespace BRARIVIA.MT5
{
    /// <summary>
    /// The commands the terminal asks for with <see cref="ICommander.GetCommand"/> and then carries out.
    /// </summary>
    public enum Commands
    {
        None,
        GetAccount,
        GetSymbols,
        GetHistoryBars,
        GetLastBars,
        SubscribeDepth,
        SubscribeTrades,
        SubscribeLevel1,
        OrderCommand,
        GetOrders,
        GetPositions,
    }

    /// <summary>
    /// What the terminal's side calls: the FIX side hands the client's requests in through
    /// <see cref="FixRequest"/> and takes the answers from <see cref="NewMessage"/>; the terminal asks for the next
    /// command, gets its argument with <see cref="MqlRequest"/> and hands its answer and its own pushes (account,
    /// symbols, depth, trades, level1, trade transactions) to <see cref="MqlRequest"/> too.
    /// </summary>
    public interface ICommander
    {
        event Action<Message> NewMessage;

        OrderFilling FillingMode { get; set; }

        void Start();

        void Stop();

        Commands GetCommand();

        object MqlRequest(object obj = null);

        void FixRequest(IMessageListenerSession fses, Message msg);
    }

    /// <summary>
    /// A command waiting for the terminal, or an answer waiting for the worker. <see cref="State"/> is the step
    /// that runs next; a command is being carried out once it has one.
    /// </summary>
    public class Request
    {
        public Commands Command { get; set; }

        public Message Message { get; set; }

        public Func<object, object> State { get; set; }

        public object In1 { get; set; }

        public object Out1 { get; set; }

        public object Out2 { get; set; }

        public bool InProcess => State != null;

        public override string ToString() => $"{Command} {Message}";
    }
}
