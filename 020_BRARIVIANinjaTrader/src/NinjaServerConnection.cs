/*
 * Serves one TCP client that streams market and account data for a single instrument, turning
 * binary records into the connector's depth, trade and best bid/ask objects and raising them as
 * events. Start runs ThreadProcess on a background thread. It reads a fixed handshake, registers
 * the instrument in the connector's shared Connections list, checks that the connector knows the
 * security, replies with one status byte, then loops over typed records until an error occurs. The
 * security can also arrive later through the connector's NewSecurities event. CloseConnection
 * undoes the registration and closes the socket and streams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;

namespace BRARIVIA.NinjaTrader
{
    public class NinjaServerConnection
    {
        /// <summary>
        /// These four events receive a length-prefixed text message split on ';' into fields, with
        /// no further parsing.
        /// </summary>
        public event Action<List<string>> OnNewPortfolio;
        public event Action<List<string>> OnNewOrders;
        public event Action<List<string>> OnNewTrades;
        public event Action<List<string>> OnNewPositions;
        public event Action<string, double> OnChangeBalance;
        public event Action<IEnumerable<MarketDepth>> MarketDepthsUpdate;
        public event Action<IEnumerable<Trade>> NewTrades;
        public event Action<MarketDepth> BestBidAskUpdates;

        private readonly NinjaConnector _connector;
        private Security _security;
        /// <summary>
        /// Taken from the first eight bytes of the handshake; it is the key into the connector's
        /// Connections list and RegisterSecurities map.
        /// </summary>
        public long InstrumentID;

        private double _tickSize;
        private double _tickPrice;

        public TcpClient TcpClient;
        private BinaryReader _binaryReader;
        private BinaryWriter _binaryWriter;

        /// <summary>
        /// Subscribing here lets _security be filled once the connector publishes securities, even
        /// if it was unknown during the handshake.
        /// </summary>
        public NinjaServerConnection(TcpClient client, NinjaConnector connector)
        {
            this.TcpClient = client;
            _connector = connector;
            _connector.NewSecurities += OnNewSecurities;
        }

        /// <summary>
        /// Reads an Int32 byte count followed by that many UTF-8 bytes; zero gives an empty string,
        /// and a negative count throws, which ends the connection through ThreadProcess's catch.
        /// </summary>
        private string ReadMessage()
        {
            var size = _binaryReader.ReadInt32();
            if (size == 0)
                return string.Empty;
            if (size < 0)
                throw new InvalidDataException();

            using var buffer = new MemoryStream();
            var remaining = size;
            while (remaining > 0)
            {
                // Reads in chunks of at most 81920 bytes, so a size of 200000 is read as 81920,
                // 81920 and 36160.
                var requested = Math.Min(remaining, 81920);
                var chunk = _binaryReader.ReadBytes(requested);
                if (chunk.Length > 0)
                    buffer.Write(chunk, 0, chunk.Length);
                // BinaryReader.ReadBytes returns fewer bytes than asked only at end of stream, so
                // the loop stops and decodes what it has.
                if (chunk.Length < requested)
                    break;
                remaining -= chunk.Length;
            }

            // GetBuffer can be longer than the data written, so only Length bytes are decoded.
            return Encoding.UTF8.GetString(buffer.GetBuffer(), 0, (int)buffer.Length);
        }

        /// <summary>
        /// Fills _security only while it is still null, taking the first security in the batch
        /// whose Id matches InstrumentID.
        /// </summary>
        private void OnNewSecurities(IEnumerable<Security> s)
        {
            if (_security == null)
            {
                _security = s.FirstOrDefault(s => s.Id == InstrumentID);
            }
        }

        public void Start()
        {
            // A background thread does not keep the process alive once the rest of the program
            // exits.
            new Thread(ThreadProcess) { IsBackground = true }.Start();
        }

        private void ThreadProcess()
        {
            string Message;
            List<string> parts;
            try
            {
                _binaryReader = new BinaryReader(this.TcpClient.GetStream());
                _binaryWriter = new BinaryWriter(this.TcpClient.GetStream());

                // Handshake order is fixed: instrument id, then tick price, then tick size; any
                // reordering would misread every later value.
                InstrumentID = _binaryReader.ReadInt64();
                _tickPrice = _binaryReader.ReadDouble();
                _tickSize = _binaryReader.ReadDouble();

                // The portfolio message and then the positions message must follow the three
                // numbers before any typed record.
                Message = ReadMessage();
                parts = Message.Split(';').ToList();
                OnNewPortfolio?.Invoke(parts);

                Message = ReadMessage();
                LoggerHelper.LogDebug(this, Message);
                parts = Message.Split(';').ToList();
                OnNewPositions?.Invoke(parts);

                // A second connection for the same instrument only logs an error and is not added
                // again, so the list keeps a single entry per id.
                lock (_connector.Connections)
                {
                    if (_connector.Connections.Contains(InstrumentID))
                        LoggerHelper.LogError(this, MessageCatalog.bn(1061427418), InstrumentID);
                    else
                        _connector.Connections.Add(InstrumentID);
                }

                // This holds the same lock as the later lookup inside the loop; a tick size or
                // tick cost already set on the security is kept, and only zero values are filled
                // from the handshake.
                lock (_connector)
                {
                    if (_connector.RegisterSecurities.ContainsKey(InstrumentID))
                    {
                        _security = _connector.RegisterSecurities[InstrumentID];
                        if (_security.TickSize == 0)
                            _security.TickSize = Convert.ToDecimal(_tickSize);
                        if (_security.TickCost == 0)
                            _security.TickCost = Convert.ToDecimal(_tickPrice);
                    }
                    else
                    {
                        // Status byte 1 tells the client the instrument is not registered and the
                        // connection is closed; 0 below means accepted.
                        _binaryWriter.Write((byte)1);
                        CloseConnection(true);
                        return;
                    }
                }

                _binaryWriter.Write((byte)0);

                // The loop has no exit of its own; it ends only when a read or handler throws, for
                // example when the client disconnects.
                while (true)
                {
                    var id = _binaryReader.ReadByte();

                    if (id == 0 || id == 10)
                    {
                        // Retries the registration lookup on each depth record until the security
                        // is found, so depth built before that carries a null Security.
                        if (_security == null)
                        {
                            lock (_connector)
                            {
                                if (_connector.RegisterSecurities.ContainsKey(InstrumentID))
                                {
                                    _security = _connector.RegisterSecurities[InstrumentID];
                                    if (_security.TickSize == 0)
                                        _security.TickSize = Convert.ToDecimal(_tickSize);
                                    if (_security.TickCost == 0)
                                        _security.TickCost = Convert.ToDecimal(_tickPrice);
                                }
                            }
                        }

                        DateTime time;
                        // Id 0 carries Unix seconds and id 10 carries DateTime ticks; either way
                        // TimeDiff seconds are subtracted, so 90 seconds with a TimeDiff of 30
                        // gives 60 seconds after the epoch.
                        if (id == 0)
                        {
                            var seconds = _binaryReader.ReadInt32();
                            var now = GetDate(seconds);
                            time = now.AddSeconds(-_connector.TimeDiff);
                        }
                        else
                        {
                            var now = new DateTime(_binaryReader.ReadInt64());
                            time = now.AddSeconds(-_connector.TimeDiff);
                        }

                        var price = _binaryReader.ReadDouble();
                        var volume = _binaryReader.ReadInt32();

                        var direction = _binaryReader.ReadByte();
                        var depth = new MarketDepth { Time = time, Price = Convert.ToDecimal(price), Volume = volume, Security = _security };
                        // Only 1 marks the level as Ask; any other byte leaves the type at its
                        // default.
                        if (direction == 1)
                            depth.Type = MarketDataType.Ask;

                        // The whole record is always read, so the stream stays aligned, but the
                        // event fires only when the security is known and subscribed to market
                        // depth.
                        if (_security != null)
                        {
                            var s = _connector.GetSubscription(_security);

                            if (s.HasFlag(SubscriptionType.MarketDepth))
                                MarketDepthsUpdate?.Invoke(new List<MarketDepth> { depth });
                        }
                    }
                    else if (id == 1 || id == 11)
                    {
                        DateTime time;
                        if (id == 1)
                        {
                            var seconds = _binaryReader.ReadInt32();
                            var now = GetDate(seconds);
                            time = now.AddSeconds(-_connector.TimeDiff);
                        }
                        else
                        {
                            var now = new DateTime(_binaryReader.ReadInt64());
                            time = now.AddSeconds(-_connector.TimeDiff);
                        }

                        var price = _binaryReader.ReadDouble();
                        var volume = _binaryReader.ReadInt32();

                        var direction = _binaryReader.ReadByte();
                        var depth = new MarketDepth { Time = time, Price = Convert.ToDecimal(price), Volume = volume, Security = _security };
                        // The security's best prices are updated even when there is no BestBidAsk
                        // subscription; only the event depends on it.
                        if (direction == 1)
                        {
                            depth.Type = MarketDataType.Ask;
                            if (_security != null)
                                _security.BestAskPrice = depth.Price;
                        }
                        else if (_security != null)
                        {
                            _security.BestBidPrice = depth.Price;
                        }

                        if (_security != null)
                        {
                            var s = _connector.GetSubscription(_security);

                            if (s.HasFlag(SubscriptionType.BestBidAsk))
                                BestBidAskUpdates?.Invoke(depth);
                        }
                    }
                    else if (id == 2 || id == 20)
                    {
                        DateTime time;
                        if (id == 2)
                        {
                            var seconds = _binaryReader.ReadInt32();
                            var now = GetDate(seconds);
                            time = now.AddSeconds(-_connector.TimeDiff);
                        }
                        else
                        {
                            var now = new DateTime(_binaryReader.ReadInt64());
                            time = now.AddSeconds(-_connector.TimeDiff);
                        }

                        var price = _binaryReader.ReadDouble();
                        var volume = _binaryReader.ReadInt32();

                        var direction = _binaryReader.ReadByte();
                        var trade = new Trade { Time = time, Price = Convert.ToDecimal(price), Volume = volume, Security = _security };
                        // 1 means buy and 2 means sell; any other byte leaves the direction at its
                        // default.
                        if (direction == 1)
                            trade.OrderDirection = TradeDirection.Buy;
                        if (direction == 2)
                            trade.OrderDirection = TradeDirection.Sell;


                        if (_security != null)
                        {
                            var s = _connector.GetSubscription(_security);

                            // Trades are raised under the Level1s subscription flag, not a
                            // separate trades flag.
                            if (s.HasFlag(SubscriptionType.Level1s))
                                NewTrades?.Invoke(new List<Trade> { trade });
                        }

                    }
                    else if (id == 3)
                    {
                        Message = ReadMessage();
                        LoggerHelper.LogDebug(this, Message);
                        parts = Message.Split(';').ToList();
                        OnNewOrders?.Invoke(parts);
                    }
                    else if (id == 4)
                    {
                        Message = ReadMessage();
                        LoggerHelper.LogDebug(this, Message);
                        parts = Message.Split(';').ToList();
                        OnNewTrades?.Invoke(parts);
                    }
                    else if (id == 5)//NT8 Data
                    {
                        // Record 5 has no payload and only sets a static flag that is shared by
                        // all connections.
                        NinjaServer.IsNinja8 = true;
                    }
                    else if (id == 44)
                    {
                        // A balance record is a length-prefixed name followed by a double.
                        var name = ReadMessage();
                        var balance = _binaryReader.ReadDouble();
                        OnChangeBalance?.Invoke(name, balance);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including end of stream or a negative message length, removes
                // this instrument from Connections and closes the socket.
                CloseConnection(true);
            }
        }

        /// <summary>
        /// Builds the time from seconds counted from midnight on the Unix epoch start date, with
        /// unspecified DateTimeKind.
        /// </summary>
        private DateTime GetDate(int seconds)
        {
            return new DateTime(1970, 1, 1).AddSeconds(seconds);
        }

        /// <summary>
        /// With removeFromInstruments true, every entry equal to InstrumentID is removed from the
        /// shared list under the same lock used for registration.
        /// </summary>
        public void CloseConnection(bool removeFromInstruments)
        {
            if (removeFromInstruments)
            {
                lock (_connector.Connections)
                {
                    _connector.Connections.RemoveAll(s => s == InstrumentID);
                }
            }

            try
            {
                // Errors while closing are swallowed, so this can be called on an already closed
                // connection.
                this.TcpClient.Close();

                _binaryReader.Close();
                _binaryWriter.Close();
            }
            catch 
            {
            }
        }
    }
}
