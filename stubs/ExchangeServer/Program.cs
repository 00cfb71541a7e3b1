// Stand-in: a plain loopback stand-in for an exchange's servers, used to run the connectors here, where no
// exchange can be reached. It holds no exchange's data: every answer comes from the run folder given at its start.
//
// Usage: ExchangeServer <folder> <port> [tcp-port ...] [--tls]
//   Listens on 127.0.0.1 only: HTTP and WebSocket on <port>, plain TCP lines on each tcp-port.
//   With --tls, <port> serves WebSocket over TLS (wss://) instead, with a self-signed certificate for 127.0.0.1
//   and localhost made at start; the same ws/ rules answer.
//   Writes every request and message it receives ("<-") and every answer it sends ("->") to stdout.
//
// Folder convention:
//   http/<METHOD>/<url path>[.<ext>]  answer body for that method and path; the query is ignored. The file may carry any
//                                     extension (.json → application/json, .xml → text/xml, else text/plain); "/" is
//                                     http/<METHOD>/index[.<ext>]. If none, a file named "_" (+ ext) in the same folder
//                                     stands for any last segment, which then fills {{_}}. No file → 404.
//   ws/<url path>/rules.txt           rules for a WebSocket opened on that path; the nearest rules.txt going up the path
//                                     counts (ws/rules.txt serves every path). No rules → messages are only logged.
//   tcp/<tcp-port>/rules.txt          the same rules for a plain TCP client on that port, one message per line.
// Rules file (plain text, '#' starts a comment line, blank lines are skipped):
//   @connect          the answer lines that follow are sent when a client connects
//   @when <text>      the answer lines that follow answer an incoming message that contains <text>
//   @match <regex>    the same, for a message matching the .NET regex; its named groups fill placeholders
//   @http <regex>     (WebSocket rules) the answer lines that follow are pushed on every WebSocket session open under
//                     these rules when an HTTP request's "METHOD /path" (no query, no empty segments) matches the
//                     regex, once the request is answered; placeholders are filled as in that request's answer
//   Only the first rule that fits a message answers it. Each answer line is one message (a text frame, or one TCP line);
//   a line "b64:<base64>" is sent as a binary frame of those bytes (on TCP: the bytes, no line end); a line
//   "bin:<text>" too, its text read as Latin-1 bytes with "\xNN" for the byte NN and "\\" for a backslash, after
//   its placeholders are filled (so a regex group can echo bytes of a binary message, e.g. an id).
// Placeholders {{name}} in answers are filled, in this order, from: the regex's named group; the first JSON property
// "name" anywhere in the incoming message (or HTTP body; with none, the JSON that a header carries as Base64); the
// query parameter or form field "name". Else left as is.
// {{name@key=id}} is the field "name" of the latest earlier request or message of the run (HTTP or WebSocket) whose
// field "key" holds this one's field "id" (a cancellation's answer takes the order's fields from the request that
// placed it, found by the id that the cancel names); else left as is.
// Incoming binary frames are logged as base64 and matched as Latin-1 text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace ExchangeServer
{
	internal sealed class Rule
	{
		public string Contains;
		public Regex Pattern;
		public bool Http;
		public readonly List<string> Answers = new List<string>();
	}

	internal static class Program
	{
		private static string _folder;

		// each open WebSocket session's send, with the @http rules of its rules file
		private static readonly ConcurrentDictionary<Func<string, Task>, List<Rule>> Sessions = new();

		// every request and message received so far (body, query and form fields), for {{name@key=id}}
		private static readonly ConcurrentQueue<(string Body, NameValueCollection Values)> Received = new();

		private static int Main(string[] args)
		{
			if (args.Length < 2 || !Directory.Exists(args[0]) || !int.TryParse(args[1], out var port))
			{
				Console.Error.WriteLine("Usage: ExchangeServer <folder> <port> [tcp-port ...] [--tls]");
				return 2;
			}
			_folder = Path.GetFullPath(args[0]);
			var tls = args.Contains("--tls");
			var tasks = new List<Task> { tls ? ServeTls(port) : ServeHttp(port) };
			foreach (var tcp in args.Skip(2).Where(a => a != "--tls"))
				tasks.Add(ServeTcp(int.Parse(tcp)));
			Task.WaitAny(tasks.ToArray());
			foreach (var t in tasks.Where(t => t.IsFaulted))
				Console.Error.WriteLine(t.Exception.GetBaseException().Message);
			return 1;
		}

		private static void Log(string where, string arrow, string text) =>
			Console.WriteLine($"{DateTime.UtcNow:HH:mm:ss.fff} {where} {arrow} {text.TrimEnd()}");

		// ---- HTTP and WebSocket ----

		private static async Task ServeHttp(int port)
		{
			var listener = new HttpListener();
			listener.Prefixes.Add($"http://127.0.0.1:{port}/");
			listener.Prefixes.Add($"http://localhost:{port}/");
			listener.Start();
			Console.WriteLine($"HTTP/WebSocket on 127.0.0.1:{port}, folder {_folder}");
			while (true)
			{
				var context = await listener.GetContextAsync();
				_ = Task.Run(() => context.Request.IsWebSocketRequest ? ServeWebSocket(context) : ServeRequest(context));
			}
		}

		private static async Task ServeRequest(HttpListenerContext context)
		{
			var request = context.Request;
			var response = context.Response;
			var where = $"HTTP {request.HttpMethod} {request.Url.PathAndQuery}";
			try
			{
				string body;
				using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
					body = await reader.ReadToEndAsync();
				Log(where, "<-", string.Join("; ", request.Headers.AllKeys.Select(k => k + ": " + request.Headers[k])));
				if (body.Length > 0)
					Log(where, "<-", body);
				var values = new NameValueCollection(request.QueryString);
				if (!body.TrimStart().StartsWith("{") && !body.TrimStart().StartsWith("["))
					values.Add(HttpUtility.ParseQueryString(body));
				// a request that carries its JSON only in a header, as Base64 (a signed payload), is filled from that JSON
				var fields = body.Length > 0 ? body : request.Headers.AllKeys.Select(k => FromBase64Json(request.Headers[k])).FirstOrDefault(j => j != null) ?? body;
				var file = FindHttpFile(request.HttpMethod, request.Url.AbsolutePath);
				if (file != null && Path.GetFileNameWithoutExtension(file) == "_")
					values["_"] = Uri.UnescapeDataString(request.Url.Segments[^1].Trim('/'));
				if (file == null)
				{
					Log(where, "->", "404 (no file)");
					response.StatusCode = 404;
				}
				else
				{
					var answer = Fill(File.ReadAllText(file), null, fields, values);
					var ext = Path.GetExtension(file).ToLowerInvariant();
					response.ContentType = ext == ".json" ? "application/json" : ext == ".xml" ? "text/xml" : ext == ".gz" ? "application/gzip" : "text/plain";
					var bytes = Encoding.UTF8.GetBytes(answer);
					if (ext == ".gz")
					{
						// a .gz file's text goes out gzip-compressed
						using var packed = new MemoryStream();
						using (var gzip = new System.IO.Compression.GZipStream(packed, System.IO.Compression.CompressionLevel.Fastest, leaveOpen: true))
							gzip.Write(bytes, 0, bytes.Length);
						bytes = packed.ToArray();
					}
					Log(where, "->", answer);
					await response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
				}
				response.Close();
				await Push($"{request.HttpMethod} /{string.Join("/", request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries))}", fields, values);
				Received.Enqueue((fields, values));
			}
			catch (Exception e)
			{
				Log(where, "!!", e.Message);
			}
			finally
			{
				response.Close();
			}
		}

		/// <summary>Pushes the answers of the @http rules that match the request on the open WebSocket sessions.</summary>
		private static async Task Push(string request, string body, NameValueCollection values)
		{
			foreach (var (send, rules) in Sessions)
				foreach (var answer in Answer(rules, request, body, values))
					await send(answer);
		}

		private static string FromBase64Json(string value)
		{
			try
			{
				var text = Encoding.UTF8.GetString(Convert.FromBase64String(value));
				return text.StartsWith("{") ? text : null;
			}
			catch (FormatException)
			{
				return null;
			}
		}

		private static string FindHttpFile(string method, string path)
		{
			var segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
			if (segments.Any(s => s == ".." || s == "."))
				return null;
			var dir = Path.Combine(new[] { _folder, "http", method.ToUpperInvariant() }.Concat(segments.SkipLast(1)).ToArray());
			var name = segments.Length == 0 ? "index" : segments[^1];
			if (!Directory.Exists(dir))
				return null;
			foreach (var wanted in new[] { name, "_" })
			{
				var files = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).ToList();
				var file = files.FirstOrDefault(f => Path.GetFileName(f) == wanted)
					?? files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == wanted);
				if (file != null)
					return file;
			}
			return null;
		}

		private static async Task ServeWebSocket(HttpListenerContext context)
		{
			var path = context.Request.Url.AbsolutePath;
			var where = $"WS {context.Request.Url.PathAndQuery}";
			try
			{
				var protocol = context.Request.Headers["Sec-WebSocket-Protocol"]?.Split(',')[0].Trim();
				var socket = (await context.AcceptWebSocketAsync(protocol)).WebSocket;
				Log(where, "<-", "(connected) " + string.Join("; ", context.Request.Headers.AllKeys.Select(k => k + ": " + context.Request.Headers[k])));
				await Converse(socket, where, path, context.Request.QueryString);
			}
			catch (Exception e)
			{
				Log(where, "!!", e.Message);
			}
		}

		/// <summary>Answers an open WebSocket by the rules of its path until it closes.</summary>
		private static async Task Converse(WebSocket socket, string where, string path, NameValueCollection query)
		{
			Func<string, Task> push = null;
			try
			{
				var all = LoadRules(FindRules(path));
				var rules = all.Where(r => !r.Http).ToList();
				// one send at a time: the session's own answers and the pushes of HTTP requests
				var gate = new SemaphoreSlim(1);
				async Task Send(string answer)
				{
					await gate.WaitAsync();
					try
					{
						// a bin: answer is logged as the base64 of its bytes, as incoming binary frames are
						Log(where, "->", answer.StartsWith("bin:") ? "b64:" + Convert.ToBase64String(Encoding.Latin1.GetBytes(answer.Substring(4))) : answer);
						if (answer.StartsWith("b64:"))
							await socket.SendAsync(Convert.FromBase64String(answer.Substring(4)), WebSocketMessageType.Binary, true, CancellationToken.None);
						else if (answer.StartsWith("bin:"))
							await socket.SendAsync(Encoding.Latin1.GetBytes(answer.Substring(4)), WebSocketMessageType.Binary, true, CancellationToken.None);
						else
							await socket.SendAsync(Encoding.UTF8.GetBytes(answer), WebSocketMessageType.Text, true, CancellationToken.None);
					}
					finally
					{
						gate.Release();
					}
				}
				Sessions[push = Send] = all.Where(r => r.Http).ToList();
				foreach (var answer in Answer(rules, null, "", query))
					await Send(answer);
				var buffer = new byte[64 * 1024];
				while (socket.State == WebSocketState.Open)
				{
					var message = new MemoryStream();
					WebSocketReceiveResult result;
					do
					{
						result = await socket.ReceiveAsync(buffer, CancellationToken.None);
						message.Write(buffer, 0, result.Count);
					} while (!result.EndOfMessage);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
						break;
					}
					var binary = result.MessageType == WebSocketMessageType.Binary;
					var text = binary ? Encoding.Latin1.GetString(message.ToArray()) : Encoding.UTF8.GetString(message.ToArray());
					Log(where, "<-", binary ? "b64:" + Convert.ToBase64String(message.ToArray()) : text);
					foreach (var answer in Answer(rules, text, text, query))
						await Send(answer);
					Received.Enqueue((text, query));
				}
				Log(where, "<-", "(closed)");
			}
			catch (Exception e)
			{
				Log(where, "!!", e.Message);
			}
			finally
			{
				if (push != null)
					Sessions.TryRemove(push, out _);
			}
		}

		// ---- WebSocket over TLS ----

		private static async Task ServeTls(int port)
		{
			using var key = System.Security.Cryptography.RSA.Create(2048);
			var request = new System.Security.Cryptography.X509Certificates.CertificateRequest("CN=127.0.0.1", key,
				System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
			var names = new System.Security.Cryptography.X509Certificates.SubjectAlternativeNameBuilder();
			names.AddIpAddress(IPAddress.Loopback);
			names.AddDnsName("localhost");
			request.CertificateExtensions.Add(names.Build());
			using var made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(7));
			// exported and loaded again: SslStream on Linux needs a certificate whose key it can use
			var certificate = System.Security.Cryptography.X509Certificates.X509CertificateLoader.LoadPkcs12(made.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pfx), null);

			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine($"HTTP/WebSocket on 127.0.0.1:{port} (TLS), folder {_folder}");
			while (true)
			{
				var client = await listener.AcceptTcpClientAsync();
				_ = Task.Run(() => ServeTlsClient(client, certificate));
			}
		}

		private static async Task ServeTlsClient(TcpClient client, System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
		{
			var where = $"WS (TLS) {client.Client.RemoteEndPoint}";
			try
			{
				using (client)
				using (var stream = new System.Net.Security.SslStream(client.GetStream()))
				{
					await stream.AuthenticateAsServerAsync(certificate);
					// the upgrade request, up to its blank line
					var head = new StringBuilder();
					var one = new byte[1];
					while (!head.ToString().EndsWith("\r\n\r\n") && await stream.ReadAsync(one, 0, 1) == 1)
						head.Append((char)one[0]);
					var lines = head.ToString().Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
					var target = new Uri(new Uri("https://127.0.0.1/"), lines[0].Split(' ')[1]);
					var headers = lines.Skip(1).Select(l => l.Split(':', 2)).ToDictionary(h => h[0].Trim(), h => h[1].Trim(), StringComparer.OrdinalIgnoreCase);
					where = $"WS {target.PathAndQuery}";
					if (!headers.TryGetValue("Sec-WebSocket-Key", out var wsKey))
					{
						Log(where, "->", "404 (not a WebSocket request)");
						await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\n\r\n"));
						return;
					}
					var accept = Convert.ToBase64String(System.Security.Cryptography.SHA1.HashData(Encoding.ASCII.GetBytes(wsKey + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
					await stream.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: {accept}\r\n\r\n"));
					Log(where, "<-", "(connected) " + string.Join("; ", headers.Select(h => h.Key + ": " + h.Value)));
					var socket = WebSocket.CreateFromStream(stream, new WebSocketCreationOptions { IsServer = true });
					await Converse(socket, where, target.AbsolutePath, HttpUtility.ParseQueryString(target.Query));
				}
			}
			catch (Exception e)
			{
				Log(where, "!!", e.Message);
			}
		}

		private static string FindRules(string path)
		{
			var segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries).Where(s => s != ".." && s != ".").ToList();
			for (var n = segments.Count; n >= 0; n--)
			{
				var file = Path.Combine(new[] { _folder, "ws" }.Concat(segments.Take(n)).Append("rules.txt").ToArray());
				if (File.Exists(file))
					return file;
			}
			return null;
		}

		// ---- plain TCP lines ----

		private static async Task ServeTcp(int port)
		{
			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine($"TCP lines on 127.0.0.1:{port}");
			while (true)
			{
				var client = await listener.AcceptTcpClientAsync();
				_ = Task.Run(() => ServeTcpClient(client, port));
			}
		}

		private static async Task ServeTcpClient(TcpClient client, int port)
		{
			var where = $"TCP {port} {client.Client.RemoteEndPoint}";
			try
			{
				using (client)
				{
					var stream = client.GetStream();
					var rules = LoadRules(Path.Combine(_folder, "tcp", port.ToString(), "rules.txt"));
					var lineEnd = "\r\n";
					async Task Send(string answer)
					{
						Log(where, "->", answer);
						var bytes = answer.StartsWith("b64:") ? Convert.FromBase64String(answer.Substring(4)) : Encoding.UTF8.GetBytes(answer + lineEnd);
						await stream.WriteAsync(bytes, 0, bytes.Length);
					}
					Log(where, "<-", "(connected)");
					foreach (var answer in Answer(rules, null, "", null))
						await Send(answer);
					var pending = new StringBuilder();
					var buffer = new byte[64 * 1024];
					int count;
					while ((count = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
					{
						pending.Append(Encoding.UTF8.GetString(buffer, 0, count));
						int end;
						while ((end = pending.ToString().IndexOf('\n')) >= 0)
						{
							var line = pending.ToString(0, end);
							pending.Remove(0, end + 1);
							lineEnd = line.EndsWith("\r") ? "\r\n" : "\n";
							line = line.TrimEnd('\r');
							Log(where, "<-", line);
							foreach (var answer in Answer(rules, line, line, null))
								await Send(answer);
						}
					}
					Log(where, "<-", "(closed)");
				}
			}
			catch (Exception e)
			{
				Log(where, "!!", e.Message);
			}
		}

		// ---- rules and placeholders ----

		private static List<Rule> LoadRules(string file)
		{
			var rules = new List<Rule>();
			if (file == null || !File.Exists(file))
				return rules;
			Rule current = null;
			foreach (var line in File.ReadAllLines(file))
			{
				if (line.Trim().Length == 0 || line.StartsWith("#"))
					continue;
				if (line.StartsWith("@connect"))
					rules.Add(current = new Rule());
				else if (line.StartsWith("@when "))
					rules.Add(current = new Rule { Contains = line.Substring(6) });
				else if (line.StartsWith("@match "))
					rules.Add(current = new Rule { Pattern = new Regex(line.Substring(7)) });
				else if (line.StartsWith("@http "))
					rules.Add(current = new Rule { Pattern = new Regex(line.Substring(6)), Http = true });
				else
					current?.Answers.Add(line);
			}
			return rules;
		}

		// message == null: the client has just connected.
		private static IEnumerable<string> Answer(List<Rule> rules, string message, string body, NameValueCollection values)
		{
			if (message == null)
				return rules.Where(r => r.Contains == null && r.Pattern == null)
					.SelectMany(r => r.Answers).Select(a => a.StartsWith("bin:") ? "bin:" + Fill(Unescape(a.Substring(4)), null, body, values) : Fill(a, null, body, values)).ToList();
			foreach (var rule in rules)
			{
				var match = rule.Pattern?.Match(message);
				if (rule.Contains != null ? message.Contains(rule.Contains) : match != null && match.Success)
					return rule.Answers.Select(a => a.StartsWith("b64:") ? a
						: a.StartsWith("bin:") ? "bin:" + Fill(Unescape(a.Substring(4)), match, body, values)
						: Fill(a, match, body, values)).ToList();
			}
			return Array.Empty<string>();
		}

		// "\xNN" is the byte NN, "\\" a backslash; every other character stands for itself (Latin-1).
		private static string Unescape(string text) =>
			Regex.Replace(text, @"\\(x[0-9A-Fa-f]{2}|\\)", m => m.Value == @"\\" ? @"\" : ((char)Convert.ToByte(m.Value.Substring(2), 16)).ToString());

		private static string Fill(string answer, Match match, string body, NameValueCollection values)
		{
			return Regex.Replace(answer, @"\{\{(\w+)(?:@(\w+)=(\w+))?\}\}", m =>
			{
				var name = m.Groups[1].Value;
				if (!m.Groups[2].Success)
					return Field(match, body, values, name) ?? m.Value;
				var id = Field(match, body, values, m.Groups[3].Value);
				return id == null ? m.Value : Received.Reverse()
					.Where(r => Field(null, r.Body, r.Values, m.Groups[2].Value) == id)
					.Select(r => Field(null, r.Body, r.Values, name)).FirstOrDefault(v => v != null) ?? m.Value;
			});
		}

		// the regex's named group, else the first JSON property of the body, else the query parameter or form field
		private static string Field(Match match, string body, NameValueCollection values, string name)
		{
			if (match != null && match.Groups[name].Success)
				return match.Groups[name].Value;
			JsonElement? json = null;
			try
			{
				if (body.TrimStart().StartsWith("{") || body.TrimStart().StartsWith("["))
					json = JsonDocument.Parse(body).RootElement;
			}
			catch (JsonException)
			{
			}
			var found = json.HasValue ? FindProperty(json.Value, name) : null;
			if (found.HasValue)
				return found.Value.ValueKind == JsonValueKind.String ? found.Value.GetString() : found.Value.GetRawText();
			return values?[name];
		}

		private static JsonElement? FindProperty(JsonElement element, string name)
		{
			if (element.ValueKind == JsonValueKind.Object)
			{
				foreach (var property in element.EnumerateObject())
					if (property.Name == name)
						return property.Value;
				foreach (var property in element.EnumerateObject())
					if (FindProperty(property.Value, name) is JsonElement inner)
						return inner;
			}
			else if (element.ValueKind == JsonValueKind.Array)
			{
				foreach (var item in element.EnumerateArray())
					if (FindProperty(item, name) is JsonElement inner)
						return inner;
			}
			return null;
		}
	}
}
