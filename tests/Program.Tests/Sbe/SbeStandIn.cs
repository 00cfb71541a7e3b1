using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Program.Tests.Sbe;

/// <summary>
/// The simulation server's stand-in (stubs/SbeServer) as a process on a free loopback port, for one test, answering
/// from the tests' input (Sbe/stand-in/sbe-input.json); it stops with the test, and by itself after a minute.
/// </summary>
internal sealed class SbeStandIn : IDisposable
{
	private readonly Process _process;
	private readonly List<string> _lines = new List<string>();

	public SbeStandIn()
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
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "SbeServer.dll"));
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Sbe", "stand-in", "sbe-input.json"));
		start.ArgumentList.Add(Port.ToString());
		start.ArgumentList.Add("60");

		var ready = new ManualResetEventSlim();
		_process = new Process { StartInfo = start };
		_process.OutputDataReceived += (_, e) =>
		{
			if (e.Data == null)
				return;
			lock (_lines)
				_lines.Add(e.Data);
			if (e.Data.StartsWith("SBE server stand-in on"))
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

	/// <summary>
	/// The requests the stand-in received, as it wrote them down.
	/// </summary>
	public string[] Received
	{
		get
		{
			lock (_lines)
				return _lines.FindAll(l => l.StartsWith("<- ")).ToArray();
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
