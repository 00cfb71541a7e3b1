using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Program.Tests.Bitmex;

/// <summary>
/// The loopback exchange stand-in (stubs/ExchangeServer) as a process of its own on a free port, answering from a
/// folder of the tests; it keeps what it printed (every message it received and sent). Disposing ends it.
/// </summary>
internal sealed class StandIn : IDisposable
{
	private readonly Process _process;
	private readonly List<string> _lines = new List<string>();

	/// <param name="options">further arguments of the stand-in, e.g. "--tls"</param>
	public StandIn(string folder, params string[] options)
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();

		var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
		{
			RedirectStandardOutput = true,
			UseShellExecute = false,
		};
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ExchangeServer.dll"));
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, folder));
		start.ArgumentList.Add(Port.ToString());
		foreach (var option in options)
			start.ArgumentList.Add(option);

		var ready = new ManualResetEventSlim();
		_process = new Process { StartInfo = start };
		_process.OutputDataReceived += (_, e) =>
		{
			if (e.Data == null)
				return;
			lock (_lines)
				_lines.Add(e.Data);
			if (e.Data.StartsWith("HTTP/WebSocket on"))
				ready.Set();
		};
		_process.Start();
		_process.BeginOutputReadLine();
		if (!ready.Wait(TimeSpan.FromSeconds(20)))
		{
			Dispose();
			throw new TimeoutException("The stand-in did not start");
		}
	}

	public int Port { get; }

	/// <summary>The messages the stand-in received on its WebSocket connections.</summary>
	public string[] Received
	{
		get
		{
			lock (_lines)
				return _lines.Where(l => l.Contains(" WS ") && l.Contains(" <- ")).Select(l => l.Substring(l.IndexOf(" <- ") + 4)).ToArray();
		}
	}

	/// <summary>The HTTP requests the stand-in received, as "METHOD /path &lt;- headers" and "METHOD /path &lt;- body".</summary>
	public string[] ReceivedHttp
	{
		get
		{
			lock (_lines)
				return _lines.Where(l => l.Contains(" HTTP ") && l.Contains(" <- ")).Select(l => l.Substring(l.IndexOf(" HTTP ") + 6)).ToArray();
		}
	}

	/// <summary>The HTTP requests the stand-in received: method, path and query.</summary>
	public string[] HttpRequests
	{
		get
		{
			lock (_lines)
				return _lines.Where(l => l.Contains(" HTTP ") && l.Contains(" <- ")).Select(l => l.Substring(l.IndexOf(" HTTP ") + 6, l.IndexOf(" <- ") - l.IndexOf(" HTTP ") - 6)).Distinct().ToArray();
		}
	}

	public void Dispose()
	{
		try
		{
			_process.Kill();
			_process.WaitForExit(5000);
		}
		catch (InvalidOperationException)
		{
		}

		_process.Dispose();
	}
}
