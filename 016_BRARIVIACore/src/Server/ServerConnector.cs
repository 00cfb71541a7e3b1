/*
 * Puts a connector in front of an IAuthClient, forwarding the endpoint and credentials to it and
 * deciding from the current state whether Connect and Disconnect act at all. The connector's state
 * changes only when the auth client raises StateChanged. ProcessStateChanged stores the reported
 * state and then passes it on to this class's own subscribers, and system messages are passed on
 * in the same way. Because Connect builds the user key from Login, WhiteLabel and AppToken, these
 * must be set before calling it. GetCurrentServerAsync is a separate HTTP lookup that turns every
 * failure into an error response instead of a faulted task.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using BRARIVIA.Core.Server.Common;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Network;
using Utils.Common.Serialization;

namespace BRARIVIA.Core.Server
{
	/// <inheritdoc cref="IServerConnector" />
	public class ServerConnector : BaseLoggerSource, IServerConnector
	{
		#region Fields

		/// <summary>
		/// Owns the actual connection; its events, subscribed in the constructor, are the only
		/// source of state changes here.
		/// </summary>
		private readonly IAuthClient _authClient;

		/// <summary>
		/// Stored only on this class and read in OnConnect to build the user key.
		/// </summary>
		private string _whiteLabel;
		private string _appToken;

		/// <summary>
		/// Holds the last state reported by the auth client; Connect and Disconnect branch on it.
		/// </summary>
		private Server.ServerConnectorStates _state;

		/// <summary>
		/// Backing delegates for the custom event accessors below, updated with compare-and-swap
		/// loops.
		/// </summary>
		private Action<ServerConnectorStates, string> _stateChanged;
		private Action<SystemMessage> _newSystemMessage;

		#endregion


		#region Constructors

		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="authClient" /> has <see langword="null" /> value..</para>
		/// </exception>
		public ServerConnector(IAuthClient authClient)
		{
			if (authClient == null)
			{
				throw new ArgumentNullException(nameof(authClient));
			}

			this.LoggerName = "Cnct";

			this._authClient = authClient;
			this._authClient.ParentLoggerSource = this;
			// Subscribing in the constructor means no state change reported after construction is
			// missed.
			this._authClient.StateChanged       += this.OnAuthClient_StateChanged;
			this._authClient.NewSystemMessage   += this.OnAuthClient_NewSystemMessage;

			// Starts on the beta server endpoint; set EndPoint before Connect to use another one.
			this.EndPoint = NetworkExtensions.ToEndPoint(ServerConstants.BetaServerEndPoint);
		}

		#endregion


		#region Properties impl

		/// <inheritdoc cref="IClient.EndPoint" />
		public EndPoint EndPoint
		{
			// The endpoint lives on the auth client, so setting it here changes where the auth
			// client connects.
			get => this._authClient.EndPoint;
			set => this._authClient.EndPoint = value;
		}

		/// <inheritdoc cref="IServerConnector.WhiteLabel" />
		public string WhiteLabel
		{
			get => this._whiteLabel;
			set => this._whiteLabel = value;
		}

		/// <inheritdoc cref="IServerConnector.AppToken" />
		public string AppToken
		{
			get => this._appToken;
			set => this._appToken = value;
		}

		/// <inheritdoc cref="IServerConnector.Login" />
		public string Login
		{
			get => this._authClient.Login;
			set => this._authClient.Login = value;
		}

		/// <inheritdoc cref="IServerConnector.Password" />
		public string Password
		{
			get => this._authClient.Password;
			set => this._authClient.Password = value;
		}

		/// <inheritdoc cref="IServerConnector.State" />
		public Server.ServerConnectorStates State => this._state;

		/// <summary>
		/// Updates connector state.
		/// </summary>
		/// <param name="state"> Valid <see cref="ServerConnectorStates" /> value. </param>
		private void SetState(ServerConnectorStates state)
		{
			this._state = state;
		}

		#endregion


		#region Events impl

		/// <inheritdoc cref="IServerConnector.StateChanged" />
		public event Action<ServerConnectorStates, string> StateChanged
		{
			// Reads the current delegate, builds the combined one and swaps it in only if the
			// field still holds the value read. If another thread changed it in between,
			// CompareExchange returns that newer value and the loop combines again onto it, so
			// concurrent subscribers are not lost.
			add
			{
				Action<ServerConnectorStates, string> prevHandler;
				Action<ServerConnectorStates, string> currHandler = this._stateChanged;

				do
				{
					prevHandler = currHandler;
					var newHandler = (Action<ServerConnectorStates, string>)Delegate.Combine(prevHandler, value);
					currHandler = Interlocked.CompareExchange(ref this._stateChanged, newHandler, prevHandler);
				} while (prevHandler != currHandler);
			}
			// Same retry loop using Delegate.Remove; removing a handler that is not subscribed
			// leaves the delegate unchanged and the loop ends after one pass.
			remove
			{
				Action<ServerConnectorStates, string> prevHandler;
				Action<ServerConnectorStates, string> currHandler = this._stateChanged;

				do
				{
					prevHandler = currHandler;
					var newHandler = (Action<ServerConnectorStates, string>)Delegate.Remove(prevHandler, value);
					currHandler = Interlocked.CompareExchange(ref this._stateChanged, newHandler, prevHandler);
				} while (prevHandler != currHandler);
			}
		}

		/// <inheritdoc cref="IServerConnector.NewSystemMessage" />
		public event Action<SystemMessage> NewSystemMessage
		{
			// Same compare-and-swap pattern as StateChanged.
			add
			{
				Action<SystemMessage> prevHandler;
				Action<SystemMessage> currHandler = this._newSystemMessage;

				do
				{
					prevHandler = currHandler;
					var newHandler = (Action<SystemMessage>)Delegate.Combine(prevHandler, value);
					currHandler = Interlocked.CompareExchange(ref this._newSystemMessage, newHandler, prevHandler);
				} while (prevHandler != currHandler);
			}
			remove
			{
				Action<SystemMessage> prevHandler;
				Action<SystemMessage> currHandler = this._newSystemMessage;

				do
				{
					prevHandler = currHandler;
					var newHandler = (Action<SystemMessage>)Delegate.Remove(prevHandler, value);
					currHandler = Interlocked.CompareExchange(ref this._newSystemMessage, newHandler, prevHandler);
				} while (prevHandler != currHandler);
			}
		}

		#endregion


		#region Methods impl

		/// <inheritdoc cref="IServerConnector.Connect(bool)" />
		public void Connect(bool kickSession)
		{
			// Only logged-out or failed states start a connection. LoggedIn, ConnectionLost and
			// LimitedConnection are ignored, so calling Connect while a session exists does
			// nothing, and any other value throws ArgumentOutOfRangeException.
			switch (this.State)
			{
				case ServerConnectorStates.LoggedOut:
				case ServerConnectorStates.LoginFailed:
				case ServerConnectorStates.Failed:
				case ServerConnectorStates.Kicked:
				case ServerConnectorStates.OutdatedVersion:
				case ServerConnectorStates.AccountExpired:
				case ServerConnectorStates.MultipleConnection:
				case ServerConnectorStates.MaintenanceMode:
				{
					this.LogInfo($"Connecting to server [{this.EndPoint}] with UserName=[{this.Login}]...");

					// The state is not changed here; the new state arrives later through the auth
					// client's StateChanged event.
					this.OnConnect(kickSession);
				}

					break;
				case ServerConnectorStates.LoggedIn:
				case ServerConnectorStates.ConnectionLost:
				case ServerConnectorStates.LimitedConnection:
					break;

				default:
					throw new ArgumentOutOfRangeException(nameof(this.State), this.State, null);
			}
		}

		private void OnConnect(bool kickSession)
		{
			this._authClient.KickSession = kickSession;
			// The key is rebuilt on every connect, so changes to Login, WhiteLabel or AppToken
			// take effect at the next Connect.
			this._authClient.UserKey     = new ProtoHelper().RequestBytes(this.Login, this.WhiteLabel, this.AppToken);

			this._authClient.Connect();
		}

		/// <inheritdoc cref="IServerConnector.Disconnect()" />
		public void Disconnect()
		{
			// Mirror of Connect: only states with a session act, logged-out or failed ones are
			// ignored and unknown values throw.
			switch (this.State)
			{
				case ServerConnectorStates.LoggedIn:
				case ServerConnectorStates.ConnectionLost:
				case ServerConnectorStates.LimitedConnection:
				{
					this.LogInfo($"Disconnecting from server [{this.EndPoint}]...");

					this._authClient.Disconnect();
				}

					break;
				case ServerConnectorStates.LoggedOut:
				case ServerConnectorStates.LoginFailed:
				case ServerConnectorStates.Failed:
				case ServerConnectorStates.Kicked:
				case ServerConnectorStates.OutdatedVersion:
				case ServerConnectorStates.AccountExpired:
				case ServerConnectorStates.MultipleConnection:
				case ServerConnectorStates.MaintenanceMode:
					break;

				default:
					throw new ArgumentOutOfRangeException(nameof(this.State), this.State, null);
			}
		}

		/// <inheritdoc cref="IServerConnector.GetCurrentServerAsync(EndPoint, string)" />
		public Task<CurrentServerResponse> GetCurrentServerAsync(EndPoint endPoint, string login)
		{
			// Arguments are checked before Task.Run, so a null argument throws to the caller
			// instead of inside the task.
			if (endPoint == null)
			{
				throw new ArgumentNullException(nameof(endPoint));
			}

			if (login == null)
			{
				throw new ArgumentNullException(nameof(login));
			}

			// The blocking GetResponse call runs on the thread pool.
			return Task.Run(() =>
			{
				HttpWebResponse httpWebResponse = null;
				CurrentServerResponse result;

				try
				{
					this.LogInfo("Starting GetCurrentServerAsync()...");

					var httpWebRequest = (HttpWebRequest)WebRequest.Create("http://" + endPoint.GetAddressWithPort()
																														+ "/CurentServer/Get/"
																														+ "?login="
																														+ WebUtility.UrlEncode(login));

					httpWebRequest.Method      = "GET";
					httpWebRequest.UserAgent   = "UTMPSS";
					httpWebRequest.Accept      = HttpMediaTypes.ApplicationJson;
					httpWebRequest.ContentType = HttpMediaTypes.ApplicationJson;

					httpWebRequest.Credentials = CredentialCache.DefaultCredentials;

					httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();

					using (Stream stream = httpWebResponse.GetResponseStream())
					{
						if (stream == null)
						{
							// A response without a stream yields a null result rather than an
							// error response.
							result = null;
						}
						else
						{
							using (var reader = new StreamReader(stream))
							{
								var content = reader.ReadToEnd();

								result = new NewtonsoftJsonSerializer().Deserialize<CurrentServerResponse>(content.ToBytes());

								if (result.IsError)
								{
									this.LogError("Getting CurrentServerAsync() failed with [Code: {0}, Message: {1}].", result.Error.Code, result.Error.Message);
								}
								else
								{
									this.LogInfo("Getting CurrentServerAsync() succeed with [CurrentServer: {0}]", result.CurrentServer.Name);
								}
							}
						}
					}

					httpWebResponse.Dispose();
				}
				catch (Exception ex)
				{
					// Network errors, HTTP error statuses (which make GetResponse throw) and JSON
					// failures all become an error response with InternalError and the exception
					// message, so the returned task completes normally.
					this.LogError($"Getting CurrentServerAsync() failed.", ex, true);

					result = new CurrentServerResponse
					{
						IsError = true,
						Error   = new CurrentServerError(CurrentServerErrorCodes.InternalError, ex.Message)
					};
				}

				httpWebResponse?.Dispose();

				return result;
			});
		}

		/// <inheritdoc cref="IServerConnector.MarkMessage(SystemMessage, SystemMessageStates)" />
		public void MarkMessage(SystemMessage message, SystemMessageStates state)
		{
			if (message == null)
			{
				throw new ArgumentNullException(nameof(message));
			}

			// Marking is delegated entirely to the auth client.
			this._authClient.MarkMessage(message, state);
		}

		#endregion


		#region Internal event handling

		private void OnAuthClient_StateChanged(ServerConnectorStates state, string message)
		{
			this.ProcessStateChanged(state, message);
		}

		private void ProcessStateChanged(ServerConnectorStates state, string message)
		{
			// The state is stored before handlers run, so a handler that reads State sees the new
			// value.
			this.SetState(state);

			this._stateChanged?.Invoke(state, message);
		}

		private void OnAuthClient_NewSystemMessage(SystemMessage message)
		{
			// Reads the field once, so an unsubscribe on another thread between the check and the
			// call cannot leave a null delegate to invoke.
			var newSystemMessage = this._newSystemMessage;

			newSystemMessage?.Invoke(message);
		}

		#endregion
	}
}
