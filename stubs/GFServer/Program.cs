// Loopback stand-in for the Gain Futures server (for runs and tests of 026 only): it answers each login with the
// user's accounts from the run's input, or with the error for a user or password it does not know.
// Usage: GFServer <input.json> <port> [seconds]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using GF.Api.Impl;
using GF.Net;
using GF.ProtoSharp;

public static class Program
{
	public static async Task<int> Main(string[] args)
	{
		var users = JsonSerializer.Deserialize<List<User>>(File.ReadAllText(args[0]), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
		var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[1]));
		listener.Start();
		Console.WriteLine($"listening on {listener.LocalEndpoint}");
		var end = Task.Delay(TimeSpan.FromSeconds(args.Length > 2 ? double.Parse(args[2]) : 60));
		while (true)
		{
			var accept = listener.AcceptSocketAsync();
			if (await Task.WhenAny(accept, end) == end)
				break;
			_ = Task.Run(() => Serve(accept.Result, users));
		}

		listener.Stop();
		return 0;
	}

	private static void Serve(Socket socket, List<User> users)
	{
		using var packets = new PacketSocket(socket);
		var data = packets.Read();
		if (data == null)
			return;

		var login = JsonSerializer.Deserialize<LoginRequest>(data.AsSpan(4));
		var user = users.FirstOrDefault(u => u.Login == login.UserName && u.Password == login.Password);
		Console.WriteLine($"login {login.UserName}: {(user != null ? "accepted" : "refused")}");
		var response = user == null
			? new LoginResponse { Success = false, Error = $"Invalid user name or password ({login.UserName})" }
			: new LoginResponse { Success = true, Accounts = user.Accounts };
		packets.Write(SerializeMsg<LoginResponse>.Serialize(response));
		// The connection stays open until the client closes it.
		while (packets.Read() != null)
		{
		}
	}

	private sealed class User
	{
		public string Login { get; set; }

		public string Password { get; set; }

		public List<AccountData> Accounts { get; set; } = new List<AccountData>();
	}
}
