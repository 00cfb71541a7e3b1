// Stand-in for the MetaTrader 5 terminal (see Terminal.cs): MT5Terminal RUNFOLDER [PORT] [SECONDS]
// Reads RUNFOLDER/terminal.json, serves the FIX side on 127.0.0.1:PORT (5001 by default) and stops after SECONDS
// (120 by default). It prints each session, each request the client sent, each command and what it answered.
namespace MT5Terminal
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Threading;

	using BRARIVIA.MT5;

	using Newtonsoft.Json;

	using StockSharp.Algo.Server;
	using StockSharp.Fix;
	using StockSharp.Messages;

	internal static class Program
	{
		static readonly DateTime Start = DateTime.UtcNow;
		static readonly object _printSync = new();

		internal static void Print(string text)
		{
			lock (_printSync)
				Console.WriteLine($"[{(DateTime.UtcNow - Start).TotalSeconds,6:0.000}] {text}");
		}

		static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.Error.WriteLine("Usage: MT5Terminal RUNFOLDER [PORT] [SECONDS]");
				return 2;
			}

			var input = JsonConvert.DeserializeObject<TerminalInput>(File.ReadAllText(Path.Combine(args[0], "terminal.json")));
			var port = args.Length > 1 ? int.Parse(args[1]) : 5001;
			var seconds = args.Length > 2 ? int.Parse(args[2]) : 120;

			Trace.Listeners.Add(new CommanderLog());
			var commander = Terminal.CreateCommander();
			commander.Start();
			var host = new SessionHost(commander, port);
			host.Start();
			Print($"terminal: {input.Symbols.Length} symbols, account {input.Account.FullName}; FIX side on 127.0.0.1:{port} for {seconds} s");

			var terminal = new Terminal(commander, input, text => Print("terminal " + text));
			var until = DateTime.UtcNow.AddSeconds(seconds);
			while (DateTime.UtcNow < until)
			{
				terminal.Step();
				Thread.Sleep(10);
			}

			host.Stop();
			commander.Stop();
			return 0;
		}

		/// <summary>Prints the Commander's log, but its debug lines.</summary>
		sealed class CommanderLog : TraceListener
		{
			public override void Write(string message) { }

			public override void WriteLine(string message)
			{
				if (!message.StartsWith("MT5 DEBUG", StringComparison.Ordinal))
					Print("commander " + message);
			}
		}
	}

	/// <summary>The FIX side: one client session at a time, its requests to the Commander, its answers back.</summary>
	public sealed class SessionHost
	{
		readonly ICommander _commander;
		readonly TcpListener _listener;
		StreamWriter _writer;
		readonly object _sync = new();

		public SessionHost(ICommander commander, int port)
		{
			_commander = commander;
			_listener = new TcpListener(IPAddress.Loopback, port);
			_commander.NewMessage += Send;
		}

		public void Start()
		{
			_listener.Start();
			new Thread(Accept) { IsBackground = true }.Start();
		}

		public void Stop() => _listener.Stop();

		void Send(Message message)
		{
			lock (_sync)
			{
				if (_writer == null)
					return;
				Program.Print($"fix out {message}");
				MessageWire.Write(_writer, message);
			}
		}

		void Accept()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = _listener.AcceptTcpClient();
				}
				catch (SocketException)
				{
					return;
				}
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}

		void Serve(TcpClient client)
		{
			using (client)
			{
				var stream = client.GetStream();
				var reader = new StreamReader(stream);
				var logon = MessageWire.ReadLogon(reader);
				if (logon == null)
					return;
				var session = new Session(logon.SenderCompId);
				Program.Print($"fix logon {logon.Login} {logon.SenderCompId}->{logon.TargetCompId}");
				lock (_sync)
					_writer = new StreamWriter(stream) { AutoFlush = true };
				Send(new ConnectMessage());
				try
				{
					Message message;
					while ((message = MessageWire.Read(reader)) != null)
					{
						if (message.Type == MessageTypes.Time)
							continue;
						Program.Print($"fix in {message}");
						_commander.FixRequest(session, message);
					}
				}
				catch (IOException)
				{
				}
				lock (_sync)
					_writer = null;
				Program.Print($"fix session {session.SessionId} closed");
			}
		}

		sealed class Session : IMessageListenerSession
		{
			public Session(string id) => SessionId = id;

			public string SessionId { get; }
		}
	}
}
