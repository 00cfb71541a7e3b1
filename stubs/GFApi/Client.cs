// Stand-in for the GF API, which no registry serves: only the members the Gain Futures connector calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GF.Api.Contracts;
using GF.Api.Impl.Connection;
using GF.Api.Orders;
using GF.Api.Orders.Drafts;
using GF.Api.Subscriptions.Doms;
using GF.Api.Subscriptions.Price;
using GF.Api.Values.Orders;
using GF.Net;
using GF.ProtoSharp;
using SimpleInjector;

namespace GF.Api
{
	/// <summary>
	/// The API's client: it logs in to the server and holds the user's accounts; it looks contracts up, subscribes
	/// their trades and book, sends and cancels orders, and reports what the server answers.
	/// </summary>
	public interface IGFClient
	{
		event Action LoggedIn;

		event Action<string> LoginFailed;

		event Action<string> Disconnected;

		/// <summary>A lookup's answer: its request id and the contracts found (none for an unknown symbol).</summary>
		event Action<int, IReadOnlyList<IContract>> ContractsLookedUp;

		event Action<IContract, ITick> TickReceived;

		event Action<IContract, IDom> DomChanged;

		event Action<IOrder> OrderStateChanged;

		IReadOnlyList<IAccount> Accounts { get; }

		void Connect(string host, int port, string userName, string password);

		void Disconnect();

		/// <summary>Asks the server for the contracts of a symbol; returns the request id its answer carries.</summary>
		int LookupContracts(string symbol);

		void SubscribePrice(IContract contract);

		void SubscribeDom(IContract contract);

		/// <summary>Sends a new order; the order is returned at once (Placing), and OrderStateChanged reports it as the server does.</summary>
		IOrder SendOrder(OrderDraft draft);

		void CancelOrder(int orderID);
	}

	public interface IAccount
	{
		int Id { get; }

		string Spec { get; }
	}
}

namespace GF.Api.Contracts
{
	public interface IContract
	{
		int ID { get; }

		string Symbol { get; }

		string Exchange { get; }

		string Description { get; }

		double TickSize { get; }

		double TickValue { get; }

		DateTime ExpirationDate { get; }
	}
}

namespace GF.Api.Subscriptions.Price
{
	/// <summary>A trade of a subscribed contract.</summary>
	public interface ITick
	{
		DateTime Timestamp { get; }

		double Price { get; }

		int Volume { get; }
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

	/// <summary>The messages both ends know, found by the type number each packet starts with.</summary>
	public static class Messages
	{
		private static readonly Type[] Types =
		{
			typeof(LoginRequest), typeof(LoginResponse), typeof(ContractLookupRequest), typeof(ContractLookupResponse),
			typeof(PriceSubscriptionRequest), typeof(DomSubscriptionRequest), typeof(TickData), typeof(DomData),
			typeof(NewOrderRequest), typeof(CancelOrderRequest), typeof(OrderReport),
		};

		public static Type Resolve(int number) => Types.FirstOrDefault(t => MessageTypes.NumberOf(t) == number)
			?? throw new InvalidOperationException($"Unknown message type {number}");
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

	public sealed class ContractLookupRequest
	{
		public int RequestID { get; set; }

		public string Symbol { get; set; }
	}

	public sealed class ContractLookupResponse
	{
		public int RequestID { get; set; }

		public List<ContractData> Contracts { get; set; } = new List<ContractData>();
	}

	public sealed class ContractData : IContract
	{
		public int ID { get; set; }

		public string Symbol { get; set; }

		public string Exchange { get; set; }

		public string Description { get; set; }

		public double TickSize { get; set; }

		public double TickValue { get; set; }

		public DateTime ExpirationDate { get; set; }
	}

	public sealed class PriceSubscriptionRequest
	{
		public int ContractID { get; set; }
	}

	public sealed class DomSubscriptionRequest
	{
		public int ContractID { get; set; }
	}

	public sealed class TickData : ITick
	{
		public int ContractID { get; set; }

		public DateTime Timestamp { get; set; }

		public double Price { get; set; }

		public int Volume { get; set; }
	}

	/// <summary>A contract's whole book as it is now.</summary>
	public sealed class DomData : IDom
	{
		public int ContractID { get; set; }

		public DateTime LastUpdate { get; set; }

		public IReadOnlyList<float> BidLevels { get; set; } = Array.Empty<float>();

		public IReadOnlyList<uint> BidSizes { get; set; } = Array.Empty<uint>();

		public IReadOnlyList<float> AskLevels { get; set; } = Array.Empty<float>();

		public IReadOnlyList<uint> AskSizes { get; set; } = Array.Empty<uint>();
	}

	public sealed class NewOrderRequest
	{
		public int OrderID { get; set; }

		public OrderDraft Draft { get; set; }
	}

	public sealed class CancelOrderRequest
	{
		public int OrderID { get; set; }
	}

	/// <summary>An order's state and all its fills so far.</summary>
	public sealed class OrderReport
	{
		public int OrderID { get; set; }

		public OrderState State { get; set; }

		public List<FillData> Fills { get; set; } = new List<FillData>();
	}

	public sealed class FillData : IFill
	{
		public int ID { get; set; }

		public DateTime Timestamp { get; set; }

		public double Price { get; set; }

		public int Quantity { get; set; }
	}

	internal sealed class OrderData : IOrder
	{
		public int ID { get; set; }

		public OrderSide Side { get; set; }

		public OrderType Type { get; set; }

		public double? Price { get; set; }

		public double? Price2 { get; set; }

		public OrderState CurrentState { get; set; }

		public int Quantity { get; set; }

		public IFills Fills { get; set; } = new FillsData(new List<FillData>());
	}

	internal sealed class FillsData : IFills
	{
		private readonly List<FillData> _fills;

		public FillsData(List<FillData> fills) => _fills = fills;

		public int TotalQuantity => _fills.Sum(f => f.Quantity);

		public IEnumerator<IFill> GetEnumerator() => _fills.GetEnumerator();

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
	}

	/// <summary>
	/// Connects through the registered IConnectProtoClient, sends the login and reports the server's answer;
	/// a connection that fails or closes is reported with its reason. Once logged in it reads the server's
	/// messages on a thread of its own and reports each.
	/// </summary>
	internal sealed class GFClient : IGFClient
	{
		private readonly IConnectProtoClient _connector;
		private readonly Dictionary<int, IContract> _contracts = new Dictionary<int, IContract>();
		private readonly Dictionary<int, OrderData> _orders = new Dictionary<int, OrderData>();
		private IProtoClient<object, object> _client;
		private int _lastRequestID, _lastOrderID;
		private volatile bool _disconnecting;

		public GFClient(IConnectProtoClient connector) => _connector = connector;

		public event Action LoggedIn;

		public event Action<string> LoginFailed;

		public event Action<string> Disconnected;

		public event Action<int, IReadOnlyList<IContract>> ContractsLookedUp;

		public event Action<IContract, ITick> TickReceived;

		public event Action<IContract, IDom> DomChanged;

		public event Action<IOrder> OrderStateChanged;

		public IReadOnlyList<IAccount> Accounts { get; private set; } = Array.Empty<IAccount>();

		public void Connect(string host, int port, string userName, string password)
		{
			Task.Run(() =>
			{
				try
				{
					_client = _connector.Connect<object, object>(Messages.Resolve, host, port);
					_client.Send(new LoginRequest { UserName = userName, Password = password });
					var response = _client.Receive();
					if (response.IsNone)
					{
						Disconnected?.Invoke("The server closed the connection");
						return;
					}

					var login = (LoginResponse)response.IfNone(() => null);
					if (!login.Success)
					{
						LoginFailed?.Invoke(login.Error);
						return;
					}

					Accounts = login.Accounts.Cast<IAccount>().ToArray();
				}
				catch (Exception ex)
				{
					LoginFailed?.Invoke(ex.Message);
					return;
				}

				LoggedIn?.Invoke();
				ReadMessages();
			});
		}

		public void Disconnect()
		{
			_disconnecting = true;
			_client?.Dispose();
		}

		public int LookupContracts(string symbol)
		{
			var requestID = Interlocked.Increment(ref _lastRequestID);
			_client.Send(new ContractLookupRequest { RequestID = requestID, Symbol = symbol });
			return requestID;
		}

		public void SubscribePrice(IContract contract) => _client.Send(new PriceSubscriptionRequest { ContractID = contract.ID });

		public void SubscribeDom(IContract contract) => _client.Send(new DomSubscriptionRequest { ContractID = contract.ID });

		public IOrder SendOrder(OrderDraft draft)
		{
			var order = new OrderData
			{
				ID = Interlocked.Increment(ref _lastOrderID),
				Side = draft.Side,
				Type = draft.Type,
				Price = draft.Price,
				Price2 = draft.Price2,
				Quantity = draft.Quantity,
				CurrentState = OrderState.Placing,
			};
			lock (_orders)
				_orders[order.ID] = order;
			_client.Send(new NewOrderRequest { OrderID = order.ID, Draft = draft });
			return order;
		}

		public void CancelOrder(int orderID) => _client.Send(new CancelOrderRequest { OrderID = orderID });

		private void ReadMessages()
		{
			try
			{
				while (true)
				{
					var message = _client.Receive();
					if (message.IsNone)
						break;

					message.IfSome(Dispatch);
				}
			}
			catch (Exception ex) when (!_disconnecting)
			{
				Disconnected?.Invoke(ex.Message);
				return;
			}
			catch (Exception)
			{
				return;
			}

			if (!_disconnecting)
				Disconnected?.Invoke("The server closed the connection");
		}

		private void Dispatch(object message)
		{
			switch (message)
			{
				case ContractLookupResponse lookup:
					lock (_contracts)
						lookup.Contracts.ForEach(c => _contracts[c.ID] = c);
					ContractsLookedUp?.Invoke(lookup.RequestID, lookup.Contracts);
					break;

				case TickData tick:
					TickReceived?.Invoke(GetContract(tick.ContractID), tick);
					break;

				case DomData dom:
					DomChanged?.Invoke(GetContract(dom.ContractID), dom);
					break;

				case OrderReport report:
					// Each report is the order as it was then: a handler that reads it later sees that state.
					OrderData order;
					lock (_orders)
						order = _orders[report.OrderID];
					OrderStateChanged?.Invoke(new OrderData
					{
						ID = order.ID,
						Side = order.Side,
						Type = order.Type,
						Price = order.Price,
						Price2 = order.Price2,
						Quantity = order.Quantity,
						CurrentState = report.State,
						Fills = new FillsData(report.Fills),
					});
					break;
			}
		}

		private IContract GetContract(int id)
		{
			lock (_contracts)
				return _contracts[id];
		}
	}
}
