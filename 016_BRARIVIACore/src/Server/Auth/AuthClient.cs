/*
 * Keeps a WebSocket client logged in to an authorization server and keeps a local cache of what
 * that server reports: account data, role features, hypotheses, server descriptions, exchanges,
 * instrument groups, instruments, contracts and current contracts. When the connection opens, it
 * sends a LOGON request. Every response goes through OnProcess, which hands it to a Process method
 * that updates shared dictionaries and raises the matching event. Login state moves only through
 * ChangeServerState, which raises StateChanged and, for failure states, disconnects first.
 * Reference data depends on arrival order: instruments need their exchange already cached,
 * contracts need their instrument, and current contracts need both contracts.
 */
namespace BRARIVIA.Core.Server.Auth
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Net;
	using System.Threading.Tasks;

	using BRARIVIA.Core.Models;

	using Utils.Common;
	using Utils.Common.Collections;
	using Utils.Common.Collections.Synchronized;
	using Utils.Common.Logging;
	using Utils.Common.Network.Client;
	using Utils.Common.Network.Serialization;
	using Utils.Common.Network.Sessions;
	using Utils.Common.Queue;

	/// <summary>The authorization client. Provides interaction with the remote server providing information about exchanges and instruments and sending notifications.</summary>
	public class AuthClient
		: Client<Request, Response>, IAuthClient, IAccountInfoProvider, IInstrumentsProvider, IExchangesProvider, ICqgDemoProvider, IServerDescriptionProvider
	{
		//- Constructor ---------------------------------------------------------

		#region Init

		public AuthClient(IQueue queue)
			: base(queue, new ProtobufSerializer<Request>(), new ProtobufSerializer<Response>())
		{
			LoggerName = nameof(AuthClient);
		}

		#endregion
		//- Variables -----------------------------------------------------------

		#region Private

		private const decimal MinTickSize = 0.00000001m;

		/// <summary>
		/// Server configurations keyed by server id; entries are created once and then updated in
		/// place on later SERVER_DESCRIPTION responses.
		/// </summary>
		private readonly SyncDictionary<long, ServerDescription> _serverDescriptions = [];

		/// <summary>
		/// Each storage is looked up by numeric id (TryGetValue1) or by a string key
		/// (TryGetValue2): exchange Code, group Name, or "Code:ExchangeCode" for instruments and
		/// contracts, for example "ES:CME".
		/// </summary>
		private readonly MultiKeyStorage<long, string, Exchange> _exchanges = new(false);
		private readonly MultiKeyStorage<long, string, InstrumentGroup> _instrumentGroups = new(false);
		private readonly MultiKeyStorage<long, string, Instrument> _instruments = new(false);
		private readonly MultiKeyStorage<long, string, Contract> _contracts = new(true);

		/// <summary>
		/// Maps a continuous contract id to its current contract, filled by CURRENT_CONTRACTS
		/// responses.
		/// </summary>
		private readonly SyncDictionary<long, CurrentContract> _currentContracts = [];

		/// <summary>
		/// Pending CQG demo requests keyed by request id, so a response carrying that id can
		/// complete the matching task.
		/// </summary>
		private readonly SyncDictionary<long, (Server.CqgDemoRequest req, TaskCompletionSource<string> task)> _cqgDemoRequests = [];

		/// <summary>
		/// Server time taken from the logon timestamp and from each heartbeat; CheckFeature
		/// compares against it instead of the local clock when it is set.
		/// </summary>
		private DateTime? _serverDateTime;

		/// <summary>
		/// Feature name to the latest expiry granted by any role; names are compared
		/// case-insensitively.
		/// </summary>
		private readonly SyncDictionary<string, DateTime> _features = new(StringComparer.InvariantCultureIgnoreCase);
		private readonly SyncDictionary<string, AccountRole> _roles = [];

		private readonly SyncDictionary<string, AccountHypothesis> _hypotheses = [];

		#endregion
		//- Properties ----------------------------------------------------------

		#region Public

		public string Login { get; set; }
		/// <summary>
		/// Login, Password, KickSession and UserKey are read only when the LOGON request is built
		/// in OnConnected, so changes take effect on the next connection.
		/// </summary>
		public string Password { get; set; }
		public bool KickSession { get; set; }
		public byte[] UserKey { get; set; }

		#endregion
		//- Events --------------------------------------------------------------

		#region Public

		public ServerConnectorStates State { get; private set; }

		/// <summary>
		/// Sets State without raising StateChanged; OnConnect uses it directly, and
		/// ChangeServerState calls it before raising the event.
		/// </summary>
		private void ChangeState(ServerConnectorStates state)
		{
			State = state;
		}

		/// <summary>The server state changed.</summary>
		public event Action<ServerConnectorStates, string> StateChanged;

		#endregion
		//- Methods -------------------------------------------------------------

		#region Public

		/// <summary>Restart the connection.</summary>
		public void Reconnect()
		{
			// Rejects the call unless the connection is currently open, because the logout-based
			// disconnect in OnDisconnect only applies while connected.
			if (ConnectionState != ConnectionStates.Connected)
			{
				throw new InvalidOperationException(@"This method can only be called when you are connected.");
			}

			this.LogInfo(@"Reconnect request received");

			try
			{
				// While connected, this only sends a LOGOUT request and does not tear the
				// connection down directly; exceptions are logged rather than rethrown.
				OnDisconnect();
			}
			catch (Exception ex)
			{
				this.LogError(@"Forced disconnect error", ex, true);
			}
		}

		#endregion
		//- Messages ------------------------------------------------------------

		#region Public

		public event Action<SystemMessage> NewSystemMessage;

		#endregion
		//- Constructor ---------------------------------------------------------

		#region Public

		#endregion
		//- Methods -------------------------------------------------------------

		#region Public

		public void MarkMessage(SystemMessage message, SystemMessageStates state)
		{
			if (message is null)
			{
				throw new ArgumentNullException(nameof(message));
			}

			// The state is cast by numeric value to the protocol enum, so both enums must keep the
			// same underlying values.
			Send(new Request
			{
				RequestId = IdGenerator.GetLong(),
				RequestType = Request.RequestTypes.MESSAGE_STATE,
				MessageState = new SystemMessageStateValue
				{
					Id = message.Id,
					State = (SystemMessageStateValue.SystemMessageStates)state,
				},
			});
		}

		#endregion
		//---

		#region Protected

		protected override INetworkSession CreateSession(EndPoint endPoint)
		{
			// Every connection uses a WebSocket session to the given endpoint.
			return new WebSocketSession(endPoint);
		}

		protected override void OnProcess(Response response)
		{
			// Dispatches by response type; any type without a case here throws
			// ArgumentOutOfRangeException.
			switch (response.ResponseType)
			{
				case Response.ResponseTypes.LOGON:
				{
					ProcessLogon(response.Logon);
					break;
				}
				case Response.ResponseTypes.LOGOUT:
				{
					ProcessLogout(response.Logout);
					break;
				}
				case Response.ResponseTypes.HEARTBEAT:
				{
					ProcessHeartbeat(response.Heartbeat);
					break;
				}
				//---
				case Response.ResponseTypes.SERVER_DESCRIPTION:
				{
					ProcessServerDescription(response.Servers);
					break;
				}
				case Response.ResponseTypes.MESSAGE:
				{
					ProcessMessage(response.SystemMessage);
					break;
				}
				//---
				case Response.ResponseTypes.CQG_DEMO:
				{
					// Passes the response's request id so the pending demo request can be matched.
					ProcessCqgDemo(response.RequestId, response.CqgDemo);
					break;
				}
				//---
				case Response.ResponseTypes.EXCHANGES:
				{
					ProcessExchanges(response.Exchanges);
					break;
				}
				case Response.ResponseTypes.INSTRUMENT_GROUPS:
				{
					ProcessInstrumentGroups(response.InstrumentGroups);
					break;
				}
				case Response.ResponseTypes.INSTRUMENTS:
				{
					ProcessInstruments(response.Instruments);
					break;
				}
				case Response.ResponseTypes.CONTRACTS:
				{
					ProcessContracts(response.Contracts);
					break;
				}
				case Response.ResponseTypes.CURRENT_CONTRACTS:
				{
					ProcessCurrentContracts(response.CurrentContracts);
					break;
				}
				//---
				case Response.ResponseTypes.ROLES:
				{
					ProcessRoles(response.Roles);
					break;
				}
				//---
				default:
				{
					throw new ArgumentOutOfRangeException(nameof(response.ResponseType), response.ResponseType, null);
				}
			}
		}

		protected override void OnConnect()
		{
			// Resets State to LoggedOut without raising StateChanged, so a later LoggedIn counts
			// as a real change.
			ChangeState(ServerConnectorStates.LoggedOut);

			base.OnConnect();
		}

		protected override void OnDisconnect()
		{
			// When not connected, falls back to the base disconnect; when connected, it sends
			// LOGOUT with the current session token instead.
			if (ConnectionState != ConnectionStates.Connected)
			{
				base.OnDisconnect();
				return;
			}

			Send(new Request
			{
				RequestId = IdGenerator.GetLong(),
				RequestType = Request.RequestTypes.LOGOUT,
				Logout = new Logout
				{
					Token = SessionToken,
				},
			});
		}

		protected override void OnConnected()
		{
			this.LogInfo(@"Connected. Logging in");

			// Logs on with the stored credentials and the current UI culture name, for example
			// "en-US"; the reply comes back as a LOGON response handled by ProcessLogon.
			Send(new Request
			{
				RequestId = IdGenerator.GetLong(),
				RequestType = Request.RequestTypes.LOGON,
				Logon = new Logon
				{
					Login = Login,
					Password = Password,
					KickSession = KickSession,
					UserKey = UserKey,
					Culture = CultureInfo.CurrentUICulture.Name,
				},
			});
		}

		protected override void OnDisconnected()
		{
			// Clears session data but keeps roles, features and hypotheses, so CheckFeature still
			// answers from the last logon after a drop.
			ClearServerInformation(false);

			// Only LoggedIn turns into LoggedOut; failure states such as Kicked or LoginFailed
			// stay as they are, so listeners still see the reason.
			if (State == ServerConnectorStates.LoggedIn)
			{
				ChangeServerState(ServerConnectorStates.LoggedOut);
			}

			base.OnDisconnected();
		}

		protected override void OnConnectionError(Exception error)
		{
			base.OnConnectionError(error);

			// An error after a successful logon, or once the connection is already marked lost,
			// becomes ConnectionLost; an error during the first connect, while State is still
			// LoggedOut, becomes Failed.
			var state = State == ServerConnectorStates.LoggedIn || State == ServerConnectorStates.LimitedConnection || ConnectionState == ConnectionStates.ConnectionLost
				? ServerConnectorStates.ConnectionLost
				: ServerConnectorStates.Failed;

			ChangeServerState(state, error.Message);
		}

		#endregion
		//- Messages ------------------------------------------------------------

		#region Private

		private void ClearServerInformation(bool clearUserFeatures)
		{
			// True on logon and logout, false on a plain disconnect.
			if (clearUserFeatures)
			{
				_roles.Clear();
				_features.Clear();
				_hypotheses.Clear();
			}

			SessionToken = null;

			// Falls back to Demo until a successful logon sets the real account type.
			AccountType = AccountTypes.Demo;

			ExpiryDate = null;

			StoragePeriod = TimeSpan.Zero;

			ApiKey = null;

			BaseUrl = null;
		}

		private void ChangeServerState(ServerConnectorStates state, string message = null)
		{
			// A repeated state raises no event and does not disconnect again.
			if (State == state)
			{
				// Prevent causing event when no actual state change occurs.
				return;
			}

			// Failure states close the connection before State changes and StateChanged fires;
			// normal states only update State and fire the event, passing the optional server
			// text.
			switch (state)
			{
				case ServerConnectorStates.LoginFailed:
				case ServerConnectorStates.Failed:
				case ServerConnectorStates.Kicked:
				case ServerConnectorStates.OutdatedVersion:
				case ServerConnectorStates.AccountExpired:
				case ServerConnectorStates.MultipleConnection:
				case ServerConnectorStates.MaintenanceMode:
				{
					// Disconnect only when we're not yet disconnected
					if (ConnectionState != ConnectionStates.Disconnected)
					{
						Disconnect();
					}

					ChangeState(state);

					StateChanged?.Invoke(state, message);
					break;
				}
				case ServerConnectorStates.LoggedOut:
				case ServerConnectorStates.LoggedIn:
				case ServerConnectorStates.ConnectionLost:
				case ServerConnectorStates.LimitedConnection:
				{
					ChangeState(state);

					StateChanged?.Invoke(state, message);
					break;
				}
				default:
				{
					throw new ArgumentOutOfRangeException(nameof(state), state, null);
				}
			}
		}

		#endregion
		//---

		#region Exchanges

		public IEnumerable<Exchange> Exchanges => _exchanges.Values;

		/// <summary>New exchange received.</summary>
		public event Action<Exchange> NewExchange;

		public bool TryGetExchange(string code, out Exchange exchange)
		{
			// Looks up by exchange code, the string key used when the exchange was added; the out
			// value is null when no entry is found.
			return (exchange = _exchanges.TryGetValue2(code)) is not null;
		}

		#endregion
		//---

		#region Instruments

		public IEnumerable<InstrumentGroup> InstrumentGroups => _instrumentGroups.Values;

		public IEnumerable<Instrument> Instruments => _instruments.Values;

		public IEnumerable<Contract> Contracts => _contracts.Values;

		/// <summary>New instrument groups received.</summary>
		public event Action<InstrumentGroup> NewInstrumentGroup;

		/// <summary>New instrument received.</summary>
		public event Action<Instrument> NewInstrument;

		/// <summary>New contract received.</summary>
		public event Action<Contract> NewContract;

		public Instrument TryGetInstrumentById(long id)
		{
			return _instruments.TryGetValue1(id);
		}

		public Instrument TryGetInstrumentByCode(string code, string exchange)
		{
			if (code is null)
			{
				throw new ArgumentNullException(nameof(code));
			}

			if (exchange is null)
			{
				throw new ArgumentNullException(nameof(exchange));
			}

			// Builds the same "Code:ExchangeCode" key that ProcessInstruments stores, so the
			// exchange argument must be the exchange Code.
			return _instruments.TryGetValue2(code + @":" + exchange);
		}

		public Contract TryGetContractById(long id)
		{
			return _contracts.TryGetValue1(id);
		}

		public Contract TryGetContractById(ContractIdentifier id)
		{
			// Identifiers for which IsOuter returns true give null, without a lookup.
			if (id.IsOuter())
			{
				return null;
			}

			return TryGetContractById(id.ObvenoId!.Value);
		}

		public Contract TryGetContractBySecurityId(string securityId)
		{
			if (securityId is null)
			{
				throw new ArgumentNullException(nameof(securityId));
			}

			return _contracts.TryGetValue2(securityId);
		}

		public Contract TryGetContractByCode(string code, string exchange)
		{
			if (code is null)
			{
				throw new ArgumentNullException(nameof(code));
			}

			if (exchange is null)
			{
				throw new ArgumentNullException(nameof(exchange));
			}

			// Contract string keys use the same "Code:ExchangeCode" form built in
			// ProcessContracts.
			return TryGetContractBySecurityId(code + @":" + exchange);
		}

		public Contract TryGetCurrentContract(long continuousContractId)
		{
			// Returns null both for an unknown continuous id and before any CURRENT_CONTRACTS
			// response arrives.
			if (_currentContracts.TryGetValue(continuousContractId) is { } val)
			{
				return val.Current;
			}

			return null;
		}

		public Contract TryGetCurrentContract(ContractIdentifier continuousContractId)
		{
			// An identifier without ObvenoId throws here, while the ContractIdentifier overload of
			// TryGetContractById returns null for outer ids.
			var id = continuousContractId.ObvenoId ?? throw new ArgumentOutOfRangeException(nameof(continuousContractId), @"The contract identifier has no id.");
			return _currentContracts.TryGetValue(id)?.Current;
		}

		#endregion
		//---

		#region Server descriptions

		public IEnumerable<ServerDescription> ServerDescriptions => _serverDescriptions.Cache;

		/// <summary>Server description updated.</summary>
		public event Action<ServerDescription> ServerDescriptionChanged;

		/// <summary>
		/// Picks the entry with the largest Priority among servers of that type; First throws
		/// InvalidOperationException when no server of that type has been described yet.
		/// </summary>
		public ServerDescription GetServerDescription(ServerTypes type)
		{
			// Return server config with the highest priority
			return _serverDescriptions.Cache
				.Where(s => s.Type == type)
				.OrderByDescending(s => s.Priority)
				.First();
		}

		#endregion
		//---

		#region Payment

		public bool IsRequestAllowed => CheckFeature(ServiceFeatureNames.ALLOW_REQUEST);

		#endregion
		//---

		#region Public

		public Task<string> RequestCqgDemo(Server.CqgDemoRequest info)
		{
			// The request id generated below is the only link between this call and the response,
			// so it is stored together with the task before sending.
			if (info is null)
			{
				throw new ArgumentNullException(nameof(info));
			}

			var id = IdGenerator.GetLong();

			var request = new CqgDemoRequest
			{
				FirstName = info.FirstName,
				LastName = info.LastName,
				Email = info.Email,
			};

			var task = new TaskCompletionSource<string>();
			// Registered before Send so that a response that comes back quickly still finds its
			// entry.
			_cqgDemoRequests.Add(id, (info, task));

			Send(new Request
			{
				RequestId = id,
				RequestType = Request.RequestTypes.GET_CQG_DEMO,
				CqgDemo = request,
			});

			// The task completes with the server message on success, or faults with an Exception
			// carrying that message; it stays pending if no response arrives.
			return task.Task;
		}

		#endregion
		//---

		#region Logon

		public string SessionToken { get; private set; }

		public AccountTypes AccountType { get; private set; }
		public DateTime? ExpiryDate { get; private set; }

		public IEnumerable<AccountRole> Roles => _roles.Cache;

		public TimeSpan StoragePeriod { get; private set; }

		public string ApiKey { get; private set; }
		public string BaseUrl { get; private set; }

		public bool CheckFeature(string key)
		{
			if (key is null)
			{
				throw new ArgumentNullException(nameof(key));
			}

			// Unknown names count as not granted.
			if (!_features.TryGetValue(key, out var expiry))
			{
				// Feature is missing
				return false;
			}

			// Test for expiration. ServiceFeatures have infinity expiry.
			var dateTime = _serverDateTime ?? DateTime.UtcNow;
			// A feature is active only while its expiry is strictly later than the server time;
			// with expiry DateTime.MaxValue it never lapses.
			return expiry > dateTime;
		}

		#endregion
		//---

		#region Hypotheses

		public IEnumerable<AccountHypothesis> Hypotheses => _hypotheses.Cache;

		public AccountHypothesis TryGetHypothesis(string name)
		{
			if (name is null)
			{
				throw new ArgumentNullException(nameof(name));
			}

			// Returns null for an unknown name.
			return _hypotheses.TryGetValue(name);
		}

		#endregion
		//---

		#region Protected

		private void ProcessLogon(LogonResponse response)
		{
			// Roles, features and hypotheses from an earlier logon are dropped even when this
			// logon fails, so no stale grants survive.
			ClearServerInformation(true);

			var resultCode = response.ResultCode;
			// LimitedConnection is handled like Success; the exact resulting state comes from
			// ToServerConnectorStates.
			if (resultCode == LogonResponse.LogonResultCodes.Success ||
				resultCode == LogonResponse.LogonResultCodes.LimitedConnection)
			{
				LogonSucceeded(response);
			}
			else
			{
				LogonFailed(response);
			}
		}

		private void LogonSucceeded(LogonResponse response)
		{
			this.LogInfo(@"Logon succeeded");

			if (!response.TextMessage.IsNullOrWhiteSpace())
			{
				this.LogInfo(@"Server message: {0}", response.TextMessage);
			}

			SessionToken = response.Token;
			AccountType = (AccountTypes)response.AccountType;
			// Expiry, storage period and timestamp arrive as tick counts; storage period defaults
			// to seven days when the server omits it.
			ExpiryDate = response.ExpiryDateSpecified ? new DateTime(response.ExpiryDate) : null;
			StoragePeriod = response.StoragePeriodSpecified ? new TimeSpan(response.StoragePeriod) : TimeSpan.FromDays(7);
			// Account fields are assigned before ProcessServiceRole runs, because that method uses
			// ExpiryDate as the expiry for its features.
			ApiKey = response.ApiKey;
			BaseUrl = response.BaseUrl;

			if (response.TimestampSpecified)
			{
				_serverDateTime = new DateTime(response.Timestamp);
			}

			// Servers that send no role list get one synthetic role built from the flat feature
			// list.
			if (response.Roles.Count > 0)
			{
				ProcessRoles(response.Roles);
			}
			else
			{
				// Backward compatibility. If service has no roles info, build the service role manually.
				ProcessServiceRole(response);
			}

			// Hypotheses are added or replaced by name; ClearServerInformation(true) in
			// ProcessLogon already removed the old set.
			ProcessHypotheses(response.Hypotheses);

			var state = response.ResultCode.ToServerConnectorStates();

			// The state changes last, so StateChanged handlers see the token, roles and features
			// already filled in.
			ChangeServerState(state, response.TextMessage);
		}

		private void LogonFailed(LogonResponse response)
		{
			this.LogInfo($"Logon failure. Code: {response.ResultCode}. Description: {response.TextMessage}");

			var state = response.ResultCode.ToServerConnectorStates();

			// Failure results map to states that ChangeServerState treats as failures, which also
			// close the connection.
			ChangeServerState(state, response.TextMessage);
		}

		private void ProcessRoles(IEnumerable<RoleValue> roles)
		{
			foreach (var role in roles)
			{
				try
				{
					// A role that fails here, for example through a bad tick value, is logged and
					// skipped; the remaining roles are still processed.
					var roleExpiry = new DateTime(role.Expiration);

					// Service roles only contribute features and are not listed in Roles.
					if (!role.IsServiceRole)
					{
						_roles[role.Name] = new AccountRole
						{
							Name = role.Name,
							Expiration = new DateTime(role.Expiration),
						};
					}

					foreach (var feature in role.Features)
					{
						// If feature isn't yet registered, register it and
						// associate expiration date with it. If it's already in the
						// collection and new value is further in the future than previous,
						// then update the expiration to a new date. This way,
						// user will have access to the feature while having
						// at least one active role containing the feature.
						if (_features.TryGetValue(feature.Id, out var currentExpiry))
						{
							// Ordinary roles can only extend a feature's expiry; a service role
							// overwrites it even with an earlier date. Example: a feature held
							// until day 100 by one role stays at 100 if a later role says day 50,
							// but drops to 50 if that later role is a service role.
							if (roleExpiry > currentExpiry || role.IsServiceRole)
							{
								_features[feature.Id] = roleExpiry;
							}
						}
						else
						{
							_features.Add(feature.Id, roleExpiry);
						}
					}
				}
				catch (Exception ex)
				{
					this.LogError(@"Role " + role.Name + @" processing error", ex, true);
				}
			}
		}

		private void ProcessServiceRole(LogonResponse response)
		{
			// Missing expiration in service features effectively grants lifetime access
			var expiration = ExpiryDate ?? DateTime.MaxValue;

			// This is a hard coded role given to all users of old version of this protocol
			const string name = @"Service Role";
			// Stored under a fixed name, so repeated logons replace the same entry instead of
			// adding new ones.
			_roles[name] = new AccountRole
			{
				Name = name,
				Expiration = expiration,
			};

			foreach (var feature in response.Features)
			{
				// If feature isn't yet registered, register it and
				// associate expiration date with it. If it's already in the
				// collection and new value is further in the future than previous,
				// then update the expiration to a new date. This way,
				// user will have access to the feature while having
				// at least one active role containing the feature.
				if (_features.TryGetValue(feature, out var currentExpiry))
				{
					if (expiration > currentExpiry)
					{
						_features[feature] = expiration;
					}
				}
				else
				{
					_features.Add(feature, expiration);
				}
			}
		}

		private void ProcessHypotheses(List<HypothesisValue> hypotheses)
		{
			foreach (var hypothesis in hypotheses)
			{
				_hypotheses[hypothesis.Name] = new AccountHypothesis
				{
					Name = hypothesis.Name,
					Group = hypothesis.Group,
				};
			}
		}

		private void ProcessLogout(LogoutResponse response)
		{
			// Both outcomes clear all session and user data and change state; they differ only in
			// logging and in passing the server text along.
			if (response.ResultCode == LogoutResponse.LogoutResultCodes.Success)
			{
				this.LogInfo(@"Logout succeeded");

				ClearServerInformation(true);

				ChangeServerState(response.ResultCode.ToServerConnectorStates());
			}
			else
			{
				this.LogInfo($"Logout error. Code: {response.ResultCode}. Description: {response.TextMessage}");

				ClearServerInformation(true);

				ChangeServerState(response.ResultCode.ToServerConnectorStates(), response.TextMessage);
			}
		}

		private void ProcessHeartbeat(Heartbeat response)
		{
			// Heartbeats keep the server clock used by CheckFeature current.
			_serverDateTime = new DateTime(response.Timestamp);
		}

		private void ProcessServerDescription(IEnumerable<ServerResponse> response)
		{
			foreach (var config in response)
			{
				// Converts each supported instrument type for logging and for
				// SupportedMarketDataTypes.
				var types = config.SupportedInstrumentTypes
					.Select(x =>
					{
#pragma warning disable CS0618
						return x.Convert();
#pragma warning restore CS0618
					})		
					.ToArray();

				this.LogInfo(
					@"Server added: Type {0}, Name {1}, Supported types ({2}).",
					config.Type,
					config.Name,
					types.Join(@", "));

				// Existing descriptions are updated in place, so references held by listeners see
				// the new values.
				var cfg = _serverDescriptions.GetOrAdd(config.Id, _ => new());
				cfg.Id = config.Id;
				cfg.Type = (ServerTypes)config.Type;
				cfg.Name = config.Name;
				cfg.EndPoint = config.EndPoint;
				cfg.Priority = config.Priority;
				cfg.SupportedMarketDataTypes = types;
				// Compression support keeps its previous value when the response leaves it
				// unspecified.
				if (config.IsCompressionSupportedSpecified)
				{
					cfg.IsCompressionSupported = config.IsCompressionSupported;
				}

				// Fires for every entry, whether it was just added or updated.
				ServerDescriptionChanged?.Invoke(cfg);
			}
		}

		private void ProcessMessage(SystemMessageValue value)
		{
			var message = value.Convert();
			this.LogInfo(@"New message received: {0}.", message);

			NewSystemMessage?.Invoke(message);
		}

		private void ProcessCqgDemo(long requestId, CqgDemoResponse status)
		{
			// A response with an unknown request id, for example a second response for an already
			// completed id, is logged and dropped.
			if (!_cqgDemoRequests.TryGetValue(requestId, out var val))
			{
				this.LogError(@"Cqg demo account response was received but the request id was not recognized.", status.Message);
				return;
			}

			// Removed before completing the task, so each request id completes at most once.
			_cqgDemoRequests.Remove(requestId);

			var (request, task) = val;

			this.LogInfo(@"Cqg demo account response received for {0}. {1}. {2}.", request.Email, status.ResultCode, status.Message);

			if (status.ResultCode == CqgDemoResponse.CqgDemoResultCodes.Success)
			{
				// The task completes here, while the response is being processed.
				task.SetResult(status.Message);
			}
			else
			{
				task.SetException(new Exception(status.Message));
			}
		}

		private void ProcessExchanges(IEnumerable<ExchangeResponse> response)
		{
			foreach (var exchange in response)
			{
				this.LogDebug(@"Processing exchange. Id {0}. Code {1}. Name {2}.", exchange.Id, exchange.Code, exchange.Name);

				var isNew = false;

				// Exchanges are matched by id; a known exchange is updated in place and no event
				// fires.
				var current = _exchanges.TryGetValue1(exchange.Id);

				if (current is null)
				{
					current = new Exchange();
					isNew = true;

					_exchanges.Add(exchange.Id, exchange.Code, current);
				}

				current.Id = exchange.Id;
				current.Code = exchange.Code;
				current.ExchangeCode = exchange.ExchangeCode;
				current.Name = exchange.Name;
				current.Country = exchange.CountryCode;
				current.TimeZone = exchange.TimeZone;
				current.ConvertTradeTimeToLocal = exchange.ConvertTradeTimeToLocal;
				current.FirstDayOfWeek = (DayOfWeek)exchange.FirstDayOfWeek;

				// Working times are rebuilt from scratch each time, replacing the previous list.
				current.WorkingTimes = exchange.WorkingTimes
					.Select(s => new WorkingTime
					{
						ExchangeId = exchange.Id,
						StartDay = (DayOfWeek)s.StartDay,
						StartTime = new(s.StartTime),
						EndDay = (DayOfWeek)s.EndDay,
						EndTime = new(s.EndTime)
					})
					.ToList();

				if (isNew)
				{
					NewExchange?.Invoke(current);
				}
			}
		}

		private void ProcessInstrumentGroups(IEnumerable<InstrumentGroupResponse> response)
		{
			foreach (var group in response)
			{
				this.LogDebug(@"Processing group. Id {0}. Parent group {1}. Name {2}.", group.Id, group.ParentId, group.Name);

				var isNew = false;

				var current = _instrumentGroups.TryGetValue1(group.Id);

				if (current is null)
				{
					current = new InstrumentGroup();
					isNew = true;

					_instrumentGroups.Add(group.Id, group.Name, current);
				}

				current.Id = group.Id;
				// The parent link is resolved only against groups already cached; a parent that
				// arrives later leaves ParentGroup null while ParentGroupId still holds the id.
				current.ParentGroup = _instrumentGroups.TryGetValue1(group.ParentId);
				current.ParentGroupId = group.ParentId;
				current.Name = group.Name;
				current.Order = group.OrderSpecified ? group.Order : null;

				if (isNew)
				{
					NewInstrumentGroup?.Invoke(current);
				}
			}
		}

		private void ProcessInstruments(IEnumerable<InstrumentResponse> response)
		{
			foreach (var instrument in response)
			{
				this.LogDebug(@"Processing instrument. Id {0}. Group {1}. Name {2}.", instrument.Id, instrument.Group, instrument.Name);

				var exchange = _exchanges.TryGetValue1(instrument.ExchangeId);

				// Instruments whose exchange is not cached yet are skipped, so EXCHANGES must
				// arrive before INSTRUMENTS.
				if (exchange is null)
				{
					this.LogError(@"Instrument {1} ({2}) skipped because exchange (Id:{0}) is missing.", instrument.ExchangeId, instrument.Id, instrument.Code);
					continue;
				}

				var isNew = false;
				var key = instrument.Code + @":" + exchange.Code;

				var current = _instruments.TryGetValue1(instrument.Id);

				if (current is null)
				{
					current = new Instrument();
					isNew = true;

					_instruments.Add(instrument.Id, key, current);
				}

				current.Id = instrument.Id;
				// Group is null when the instrument group is unknown; the instrument is still
				// kept.
				current.Group = _instrumentGroups.TryGetValue1(instrument.Group);
				current.Exchange = exchange;
				current.Code = instrument.Code;
				current.Name = instrument.Name;
				current.Type = (InstrumentTypes)instrument.Type;
				// DefaultScale falls back to 1 when it is not sent.
				current.DefaultScale = instrument.DefaultScaleSpecified ? instrument.DefaultScale : 1;

				if (isNew)
				{
					NewInstrument?.Invoke(current);
				}
			}
		}

		private void ProcessContracts(IEnumerable<ContractResponse> response)
		{
			foreach (var c in response)
			{
				this.LogDebug(@"Processing contract. Id {0}. InstrumentId {1}. Code {2}.", c.Id, c.InstrumentId, c.Code);

				var ins = _instruments.TryGetValue1(c.InstrumentId);

				// Contracts whose instrument is not cached are skipped, so INSTRUMENTS must arrive
				// before CONTRACTS.
				if (ins is null)
				{
					this.LogError(@"Instrument (Id:{0}) for contract {1} (Id:{2}) is missing.", c.InstrumentId, c.Code, c.Id);
					continue;
				}

				var isNew = false;
				var key = c.Code + @":" + ins.Exchange.Code;

				var current = _contracts.TryGetValue1(c.Id);

				if (current is null)
				{
					current = new Contract();
					isNew = true;

					_contracts.Add(c.Id, key, current);
				}

				current.Id = c.Id;
				current.Instrument = ins;
				current.Code = c.Code;
				current.TickSize = (decimal)c.TickSize;
				current.TickCost = (decimal)c.TickCost;
				// MinLot and LotSize both take the lot size sent by the server.
				current.MinLot = (decimal)c.LotSize;
				current.LotSize = (decimal)c.LotSize;

				// Tick sizes below the minimum are raised to it. Example: a tick of 0 becomes
				// 0.00000001, while 0.25 is kept.
				if (current.TickSize < MinTickSize)
				{
					// some contracts of some exchanges contains 0 tick size
					current.TickSize = MinTickSize;
				}

				// An omitted expiration keeps whatever value the contract already had.
				if (c.ExpirationSpecified)
				{
					current.Expiration = new DateTime(c.Expiration);
				}

				if (isNew)
				{
					NewContract?.Invoke(current);
				}
			}
		}

		private void ProcessCurrentContracts(IEnumerable<CurrentContractResponse> response)
		{
			foreach (var c in response)
			{
				// Both the continuous contract and the current contract must already be cached;
				// otherwise the pair is logged and skipped.
				var cnt = _contracts.TryGetValue1(c.ContinuousId);

				if (cnt is null)
				{
					this.LogError(@"Continuous instrument (Id:{0}) is missing.", c.ContinuousId);
					continue;
				}

				var cur = _contracts.TryGetValue1(c.CurrentId);

				if (cur is null)
				{
					this.LogError(@"Current instrument (Id:{0}) is missing for continuous contract (Id:{1}).", c.CurrentId, c.ContinuousId);
					continue;
				}

				// Continuous is set only when the entry is created, while Current is replaced on
				// every response.
				var cc = _currentContracts.GetOrAdd(c.ContinuousId, _ => new() { Continuous = cnt });

				cc.Current = cur;
				// The continuous contract's SecurityCode is rewritten to name the current
				// contract, for example "Switch in ESZ".
				cc.Continuous.SecurityCode = $@"Switch in {cur.Code}";

				this.LogDebug(@"Current contract. Continuous {0}. Current {1}.", cc.Continuous, cc.Current);
			}
		}

		#endregion
		//---

		#region Private

		private void ProcessHeartbeat(long requestId, bool isRequest)
		{
			Send(new Request
			{
				RequestId = requestId,
				RequestType = Request.RequestTypes.HEARTBEAT,
				Heartbeat = new Heartbeat
				{
					IsRequest = isRequest,
				},
			});
		}

		#endregion
		//---

		IdGenerator IAuthClient.IdGenerator => IdGenerator;
	}
}
