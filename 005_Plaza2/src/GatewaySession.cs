/*
 * Wraps a CGate connection for order routing: it publishes new-order, cancel and change messages
 * and receives their replies. Connect must run first to build the connection, the publisher and
 * the reply listener; Start then runs a background thread that keeps them open and pumps incoming
 * messages. Replies with a nonzero error code, failed posts and state changes are passed to the
 * owner through the sendMessage delegate. Stop cancels and joins that thread before releasing the
 * CGate objects.
 */
using System;
using System.Globalization;
using System.Threading;
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;
using Utils.Common;
using BRARIVIA.Plaza2;
using ru.micexrts.cgate;
using ru.micexrts.cgate.message;
using Schemas = BRARIVIA.Plaza2.Schemas;

/// <summary>
/// Клиент плаза 2
/// </summary>
internal sealed class
	GatewaySession : BaseLoggerSource,
	IStateSource
{
	private readonly Action<Schemas.Message> _sendMessage;
	private Connection _conn;
	private Listener _real;
	private Publisher _pub;
	private string _conf;
	/// <summary>
	/// Shared by the listener and the publisher. Reopening one of them resets it, so the other
	/// waits at least one more delay before it is reopened.
	/// </summary>
	private DateTime _connectionRetryTime;
	private State _connectionState;
	private CancellationTokenSource _cancellation;
	private Thread _processor;
	/// <summary>
	/// Used both to throttle reopening of the listener and publisher and as the pause after a fatal
	/// connection error.
	/// </summary>
	private TimeSpan _reopenSockTimeout = TimeSpan.FromSeconds(3);

	/// <summary>
	/// Создает экземпляр класса.
	/// </summary>
	/// <param name="parent">Родительский объект для сбора логов.</param>
	/// <param name="sendMessage">Делегет для асинхронной отправки сообщений об ошибках.</param>
	public GatewaySession(ILoggerSource parent, Action<Schemas.Message> sendMessage)
	{
		if (parent == null)
		{
			throw new ArgumentNullException(nameof(parent));
		}

		if (sendMessage == null)
		{
			throw new ArgumentNullException(nameof(sendMessage));
		}

		_sendMessage = sendMessage;
		ParentLoggerSource = parent;
	}

	/// <summary>
	/// Таймаут повторной попытки открытия канала данных
	/// </summary>
	public TimeSpan GetReconnectDelay()
	{
		return _reopenSockTimeout;
	}

	/// <summary>
	/// Установка таймаута повторной попытки открытия канала данных
	/// </summary>
	public void SetReconnectDelay(TimeSpan value)
	{
		_reopenSockTimeout = value;
	}

	/// <summary>
	/// Состояние соединения с плазой 2 для внешних классов.
	/// </summary>
	public State CurrentState() => _connectionState;

	/// <summary>
	/// Устанавливает состояние соединения и сообщает о его изменении.
	/// </summary>
	public void SetCurrentState(State value)
	{
		// Repeated values are ignored, so the owner is notified only when the state actually
		// changes.
		if (_connectionState == value) return;
		_connectionState = value;
		_sendMessage(new SessionStateMessage(this, _connectionState));
	}

	/// <summary>
	/// Состояние соединения с плазой 2 для внешних классов.
	/// </summary>
	public bool IsOpen() => CurrentState() == State.Active;

	/// <summary>
	/// Устанавливает параметры коннектора, авторизации, имя канала репликации, инициализирует настройки клиента.
	/// </summary>
	/// <param name="iniPath">Путь до папки с настроечными файлами.</param>
	/// <param name="id">Уникальный идентификатор коннектора.</param>
	/// <param name="conf">Произвольная строка текстовый идентификатор для дополнительной информатизации ошибок.</param>
	public void Connect(string iniPath, string id, string conf, bool replOnly, string accountId)
	{
		this._conf = conf;

		string collectionConnStr =
			$"{(replOnly ? "p2repl" : "p2tcp")}://127.0.0.1:4001;subsystem={id};name={_conf};";

		if (!String.IsNullOrWhiteSpace(accountId))
		{
			collectionConnStr = collectionConnStr + "key=" + accountId + ";";
		}

		LoggerHelper.LogInfo(this, "для подключения используется строка {0}", collectionConnStr);

		_conn = new Connection(collectionConnStr);

		string publisherName = "P2REPLAIR://FORTS_SRV;CheckSumMode=NO;scheme=|FILE|"
		                       + System.IO.Path.Combine(iniPath, "FutAuxIni.xml") + ";name=CGTOPB";
		LoggerHelper.LogInfo(this, "создается канал публикации {0}", publisherName);

		_pub = new Publisher(_conn, publisherName);

		const string replicationStreamName = "FORTS_SRV:2";
		LoggerHelper.LogInfo(this, "подключается к потоку репликации {0}", replicationStreamName);
		_real = new Listener(_conn, replicationStreamName);

		// Replies to posted messages arrive on this listener. They are handled during
		// _conn.Process calls on the processing thread.
		_real.Handler += ExceptionHandler;
	}

	/// <summary>
	/// Подаёт заявку.
	/// </summary>
	/// <param name="order">Заявка для подачи.</param>
	public void SendOrder(Order order)
	{
		using (DataMessage msg = (DataMessage)_pub.NewMessage(MessageKeyType.KeyName, "OrdPub"))
		{
			decimal price;
			switch (order.Type)
			{
				case OrderTypes.Limit:
					price = order.Price;
					break;
				case OrderTypes.Market:
					// A market order is sent at the instrument's price limit, the maximum for a
					// buy and the minimum for a sell, so it can match any resting price.
					price = order.Direction == OrderDirections.Buy
						? order.Security.MaxPrice
						: order.Security.MinPrice;
					break;
				default:
					// Only Limit and Market are supported. Any other type fails before anything is
					// posted.
					throw new ArgumentOutOfRangeException();
			}

			// UserId carries ExtId so that an error reply or a failed post can be tied back to
			// this order.
			msg.UserId = (uint)order.ExtId;
			msg["isin_id"].set(order.Security.Instrument);
			msg["client_code"].set(TradingExtensions.GetAccountSuffix(order.Portfolio));
			msg["type"].set(1);
			// The exchange code is the enum value shifted by one, so an enum value of 0 is sent as
			// 1.
			msg["dir"].set((int)order.Direction + 1);
			msg["amount"].set((int)order.QuantityToFill);
			msg["price"].set(TradingExtensions.ToPaddedDecimal(price));
			msg["id_ord"].set(order.ExtId);

			if (order.Comment != null)
				msg["user_id"].set(order.Comment);

			// Without an expiry date, the order is given one year from today.
			var expireDate = order.ExpiryDate ?? DateTime.Today.AddYears(1);
			msg["date_exp"].set(TradingExtensions.ToDateKey(expireDate));

			Post(msg);
		}
	}

	/// <summary>
	/// Отменяет заявку.
	/// </summary>
	/// <param name="order">Заявка для отмены.</param>
	public void CancelOrder(Order order)
	{
		using (DataMessage msg = (DataMessage)_pub.NewMessage(MessageKeyType.KeyName, "OrdCancelPub"))
		{
			msg.UserId = (uint)order.ExtId;
			// If order.Id yields no number, GetValueOrDefault sends 0 as the code to delete.
			msg["code_to_del"].set(StringExtensions.ToInt64Invariant(order.Id, NumberStyles.Integer).GetValueOrDefault());

			Post(msg);
		}
	}

	/// <summary>
	/// Изменяет заявку.
	/// </summary>
	/// <param name="order">Новые параметры заявки</param>
	/// <param name="oldOrder">Старые параметры заявки</param>
	/// <param name="oldOrderExchangeId">Старый id биржевой заявки</param>
	public void ReplaceOrder(Order order, Order oldOrder, int oldOrderExchangeId)
	{
		using (DataMessage msg = (DataMessage)_pub.NewMessage(MessageKeyType.KeyName, "OrdChgPub"))
		{
			msg.UserId = (uint)oldOrder.ExtId;
			msg["code_to_chg"].set(oldOrderExchangeId);
			msg["amount"].set(StringExtensions.ToInt64Invariant(order.Id, NumberStyles.Integer).GetValueOrDefault());
			msg["price"].set((int)oldOrder.QuantityToFill);
			msg["user_id"].set(TradingExtensions.ToPaddedDecimal(oldOrder.Price));
			msg["id_ord"].set(oldOrder.ExtId);

			Post(msg);
		}
	}

	/// <summary>
	/// Запускает поток чтения сообщений.вызывает Open и Process для основного соединения.
	/// </summary>
	/// <exception cref="InvalidOperationException">Если метод уже вызывался.</exception>
	public void Start()
	{
		// A second Start without Stop is rejected. After Stop clears _processor, Start can run
		// again.
		if (_processor != null)
			throw new InvalidOperationException("экземпляр соединения уже работает");

		_processor =
			new Thread(ProcessLoop)
			{
				IsBackground = true,
				Name = _conf
			};

		_cancellation = new CancellationTokenSource();
		_processor.Start();
	}

	/// <summary>
	/// Закрытие соединения, остановка потока и освобождение ресурсов.
	/// </summary>
	public void Stop()
	{
		// Calling Stop without Start does nothing.
		if (_processor == null)
			return;

		// The thread is joined before the CGate objects are closed, so Process is never running
		// while they are disposed. The listener and publisher are released before the connection
		// they were created on.
		_cancellation.Cancel();
		_processor.Join();

		_processor = null;

		if (_real.State == State.Active)
			_real.Close();
		_real.Dispose();

		if (_pub.State == State.Active)
			_pub.Close();
		_pub.Dispose();

		if (_conn.State == State.Active)
			_conn.Close();
		_conn.Dispose();
	}

	/// <summary>
	/// Возвращает наименование коннектора.
	/// </summary>
	/// <returns>Наименование коннектора.</returns>
	public override string ToString() => "Plaza2Conn: " + _conf;

	/// <summary>
	/// The connection state is polled on each pass. Error leads to Close, which is seen as Closed
	/// on the next pass and triggers Open. Only while the connection is Active are messages pumped
	/// and the listener and publisher reopened.
	/// </summary>
	private void ProcessLoop()
	{
		var cancellation = this._cancellation.Token;
		while (!cancellation.IsCancellationRequested)
		{
			try
			{
				SetCurrentState(_conn.State);

				switch (CurrentState())
				{
					case State.Error:
						_conn.Close();
						break;
					case State.Closed:
						try
						{
							_conn.Open("");
						}
						catch (CGateException ex)
						{
							LoggerHelper.LogError(this, $"Сбой подключения, код ошибки {ex.ErrCode}", ex, true);
							// A failed open is reported to the owner. The loop then waits one
							// reconnect delay before the next attempt.
							_sendMessage(new ErrorMessage2(this,
								new Exception(
									$"Не удалось подключиться к порту {_conf} в связи с ошибкой {ex.ErrCode} с сообщением {ex.Message}",
									ex)));
							OnFatalErrorHandler(cancellation);
						}

						break;
					case State.Active:
						var p = _conn.Process(1);
						switch (p)
						{
							// TimeOut only means no message arrived during the wait, so it is
							// treated like Ok.
							case ErrorCode.TimeOut:
							case ErrorCode.Ok:
								break;
							default:
								LoggerHelper.LogError(this,
									"Сбой обработки сообщений порта " + _conf + ": " +
									CGate.GetErrorDesc(p)
								);
								break;
						}

						// With both closed on the same pass, the listener opens first and resets
						// the timer. The publisher then opens only after another full delay.
						if (_real.State == State.Closed && DateTime.Now - _connectionRetryTime > GetReconnectDelay())
						{
							_connectionRetryTime = DateTime.Now;
							_real.Open("");
						}
						else if (_real.State == State.Error)
						{
							_real.Close();
						}

						if (_pub.State == State.Closed && DateTime.Now - _connectionRetryTime > GetReconnectDelay())
						{
							_connectionRetryTime = DateTime.Now;
							_pub.Open("");
						}
						else if (_pub.State == State.Error)
						{
							_pub.Close();
						}

						break;
				}
			}
			catch (CGateException ex)
			{
				LoggerHelper.LogError(this,
					$"Сбой соединения {_conf} с кодом ошибки {ex.ErrCode}", ex, true);

				// A CGateException is followed by the reconnect pause. Any other exception is only
				// logged, and the loop goes on at once.
				OnFatalErrorHandler(cancellation);
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(this, $"Сбой соединения {_conf}", ex, true);
			}
		}

		// Reached only after cancellation, so the owner receives a final Closed state.
		SetCurrentState(State.Closed);
	}

	private void OnFatalErrorHandler(CancellationToken cancellation)
	{
		WaitHandle cancellationHandle = cancellation.WaitHandle;
		// WaitOne returns early if cancellation is signalled, so Stop is not held up by the full
		// delay.
		cancellationHandle.WaitOne(GetReconnectDelay());
	}

	/// <summary>
	/// Обработчик канала P2 репликации
	/// </summary>
	private int ExceptionHandler(Connection conn, Listener listener, ru.micexrts.cgate.message.Message msg)
	{
		try
		{
			// Non-data messages and replies with error_code 0 are accepted silently by returning
			// 0.
			if (msg.Type != MessageType.MsgData)
			{
				return 0;
			}

			var data = (DataMessage)msg;
			var code = data["error_code"].asInt();
			if (code == 0)
			{
				return 0;
			}

			_sendMessage(new TextMessage((long)data.UserId,
				$"Код ошибки: {code}, Текст: {data["error_text"].asString()}"));

			return 0;
		}
		catch (CGateException ex)
		{
			LoggerHelper.LogError(this,
				"Сбой обработки ошибочного сообщения для порта " + this._conf +
				$" с кодом ошибки {ex.ErrCode}", ex, true);

			// The CGate error code is returned to the library as the handler result. Other
			// exceptions return 0.
			return (int)ex.ErrCode;
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(this, "Сбой соединения " + this._conf, ex, true);
			return 0;
		}
	}

	private void Post(ru.micexrts.cgate.message.Message msg)
	{
		try
		{
			// NeedReply asks for a reply message, which reaches ExceptionHandler through the
			// listener.
			this._pub.Post(msg, ru.micexrts.cgate.PublishFlag.NeedReply);
		}
		catch (CGateException ex)
		{
			// A failed post is logged and reported as a text message for the order; the caller gets no exception.
			LoggerHelper.LogError(this,
				$@"Ошибка отправки сообщения с кодом {ex.ErrCode}", ex, true);
			_sendMessage(new TextMessage((long)((DataMessage)msg).UserId,
				$"Код ошибки: {ex.ErrCode}, Текст: {ex.Message}"));
		}
	}
}
