// Stand-in for the GF API, which no registry serves: only the members the Gain Futures connector calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GF.Api.Impl.Connection;
using GF.Net;
using GF.ProtoSharp;
using SimpleInjector;

namespace GF.Api
{
	/// <summary>The API's client: it logs in to the server and holds the user's accounts.</summary>
	public interface IGFClient
	{
		event Action LoggedIn;

		event Action<string> LoginFailed;

		event Action<string> Disconnected;

		IReadOnlyList<IAccount> Accounts { get; }

		void Connect(string host, int port, string userName, string password);

		void Disconnect();
	}

	public interface IAccount
	{
		int Id { get; }

		string Spec { get; }
	}
}

namespace GF.Api.Impl
{
	/// <summary>Registers the API's services in the container.</summary>
	public static class ApiCompositionRoot
	{
		public static Container Compose(Container container)
		{
			container.RegisterSingleton<IGFClient, GFClient>();
			return container;
		}
	}

	public sealed class LoginRequest
	{
		public string UserName { get; set; }

		public string Password { get; set; }
	}

	public sealed class LoginResponse
	{
		public bool Success { get; set; }

		public string Error { get; set; }

		public List<AccountData> Accounts { get; set; } = new List<AccountData>();
	}

	public sealed class AccountData : IAccount
	{
		public int Id { get; set; }

		public string Spec { get; set; }
	}

	/// <summary>
	/// Connects through the registered IConnectProtoClient, sends the login and reports the server's answer;
	/// a connection that fails or closes is reported with its reason.
	/// </summary>
	internal sealed class GFClient : IGFClient
	{
		private readonly IConnectProtoClient _connector;
		private IProtoClient<LoginRequest, LoginResponse> _client;

		public GFClient(IConnectProtoClient connector) => _connector = connector;

		public event Action LoggedIn;

		public event Action<string> LoginFailed;

		public event Action<string> Disconnected;

		public IReadOnlyList<IAccount> Accounts { get; private set; } = Array.Empty<IAccount>();

		public void Connect(string host, int port, string userName, string password)
		{
			Task.Run(() =>
			{
				try
				{
					_client = _connector.Connect<LoginRequest, LoginResponse>(Resolve, host, port);
					_client.Send(new LoginRequest { UserName = userName, Password = password });
					var response = _client.Receive();
					if (response.IsNone)
					{
						Disconnected?.Invoke("The server closed the connection");
						return;
					}

					var login = response.IfNone(() => null);
					if (!login.Success)
					{
						LoginFailed?.Invoke(login.Error);
						return;
					}

					Accounts = login.Accounts.Cast<IAccount>().ToArray();
					LoggedIn?.Invoke();
				}
				catch (Exception ex)
				{
					LoginFailed?.Invoke(ex.Message);
				}
			});
		}

		public void Disconnect() => _client?.Dispose();

		private static Type Resolve(int number) => number == MessageTypes.NumberOf(typeof(LoginResponse))
			? typeof(LoginResponse)
			: throw new InvalidOperationException($"Unknown message type {number}");
	}
}
