// Stand-in for the platform's own server (sign-in, licence, current-server look-up), which can't
// be had. It listens on 127.0.0.1 only, lets any login sign in, grants no licence (it sends no
// features and no roles), and writes down each request it receives.
//
//   dotnet run --project stubs/PlatformServer [port]      (default port: 7443, as ServerConstants)

using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using PlatformServer;
using ProtoBuf;

var port = args.Length > 0 ? int.Parse(args[0]) : 7443;
var endPoint = $"127.0.0.1:{port}";

using var listener = new HttpListener();
listener.Prefixes.Add($"http://{endPoint}/");
listener.Start();
Console.WriteLine($"platform server stand-in listening on {endPoint}");

using var stop = new CancellationTokenSource();
Console.CancelKeyPress += (_, e) =>
{
	e.Cancel = true;
	stop.Cancel();
	listener.Stop();
};

while (!stop.IsCancellationRequested)
{
	HttpListenerContext context;
	try
	{
		context = await listener.GetContextAsync();
	}
	catch (Exception) when (stop.IsCancellationRequested)
	{
		break;
	}

	_ = Task.Run(() => HandleAsync(context, endPoint, stop.Token));
}

static async Task HandleAsync(HttpListenerContext context, string endPoint, CancellationToken token)
{
	var request = context.Request;
	Console.WriteLine($"{DateTime.UtcNow:O} {request.HttpMethod} {request.RawUrl}");

	try
	{
		if (request.IsWebSocketRequest)
		{
			var webSocketContext = await context.AcceptWebSocketAsync(null);
			await ServeSessionAsync(webSocketContext.WebSocket, token);
			return;
		}

		if (request.HttpMethod == "GET" && request.Url!.AbsolutePath.TrimEnd('/').Equals("/CurentServer/Get", StringComparison.OrdinalIgnoreCase))
		{
			// Whoever asks, the current server is this one.
			var body = JsonSerializer.Serialize(new
			{
				IsError = false,
				Error = (object)null,
				CurrentServer = new { Name = "Loopback", EndPoint = endPoint },
			});
			await WriteAsync(context.Response, 200, "application/json", body);
			return;
		}

		await WriteAsync(context.Response, 404, "text/plain", "not served by the stand-in");
	}
	catch (Exception exception)
	{
		Console.WriteLine($"  error: {exception.Message}");
	}
}

static async Task WriteAsync(HttpListenerResponse response, int status, string contentType, string body)
{
	var bytes = Encoding.UTF8.GetBytes(body);
	response.StatusCode = status;
	response.ContentType = contentType;
	response.ContentLength64 = bytes.Length;
	await response.OutputStream.WriteAsync(bytes);
	response.Close();
}

static async Task ServeSessionAsync(WebSocket socket, CancellationToken token)
{
	var buffer = new byte[65536];
	using var message = new MemoryStream();

	while (socket.State == WebSocketState.Open && !token.IsCancellationRequested)
	{
		var result = await socket.ReceiveAsync(buffer, token);
		if (result.MessageType == WebSocketMessageType.Close)
		{
			await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, token);
			return;
		}

		message.Write(buffer, 0, result.Count);
		if (!result.EndOfMessage)
			continue;

		message.Position = 0;
		var request = Serializer.Deserialize<Request>(message);
		message.SetLength(0);

		Console.WriteLine($"{DateTime.UtcNow:O}   {request.RequestType} #{request.RequestId}");

		var response = Answer(request);
		if (response == null)
			continue;

		using var output = new MemoryStream();
		Serializer.Serialize(output, response);
		await socket.SendAsync(output.ToArray(), WebSocketMessageType.Binary, true, token);

		if (request.RequestType == RequestTypes.LOGOUT)
		{
			await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, token);
			return;
		}
	}
}

static Response Answer(Request request)
{
	switch (request.RequestType)
	{
		case RequestTypes.LOGON:
			// Any login signs in; no features and no roles go with it, so every licence check
			// on the client fails.
			return new Response
			{
				ResponseType = ResponseTypes.LOGON,
				RequestId = request.RequestId,
				Logon = new LogonResponse
				{
					ResultCode = 0,
					Token = Guid.NewGuid().ToString("N"),
					TextMessage = "Signed in to the loopback stand-in; it grants no licence.",
					Timestamp = DateTime.UtcNow.Ticks,
				},
			};

		case RequestTypes.LOGOUT:
			return new Response
			{
				ResponseType = ResponseTypes.LOGOUT,
				RequestId = request.RequestId,
				Logout = new LogoutResponse { ResultCode = 0 },
			};

		case RequestTypes.HEARTBEAT:
			// Only a heartbeat that asks for one is answered.
			if (request.Heartbeat is { IsRequest: false })
				return null;

			return new Response
			{
				ResponseType = ResponseTypes.HEARTBEAT,
				RequestId = request.RequestId,
				Heartbeat = new Heartbeat { Timestamp = DateTime.UtcNow.Ticks, IsRequest = false },
			};

		case RequestTypes.GET_CQG_DEMO:
			return new Response
			{
				ResponseType = ResponseTypes.CQG_DEMO,
				RequestId = request.RequestId,
				CqgDemo = new CqgDemoResponse { ResultCode = 1, Message = "The stand-in hands out no demo accounts." },
			};

		default:
			return null;
	}
}
