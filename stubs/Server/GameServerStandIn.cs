// Stand-in for the game server: serves the game's calls over HTTP on 127.0.0.1 from one player's state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Net;

namespace GameServer
{
	/// <summary>
	/// The game posts each call to "/game/&lt;serviceId&gt;" as multipart/form-data with one field "d",
	/// a serialized SharedObject, and gets a serialized SharedObject back, or an error reply: "*" and a
	/// message. The login reply names the game data under "d_ap" ("/gamedata/&lt;version&gt;"), which the
	/// game gets with a GET. The player's state lives in memory, and in a file when one is given.
	/// </summary>
	public partial class GameServerStandIn : IDisposable
	{
		public const int DefaultPort = 8787;

		private readonly object _lock = new object();
		private readonly string _stateFile;
		private readonly Dictionary<string, Func<SharedObject, SharedObject>> _services;
		private readonly Random _random = new Random();
		private HttpListener _listener;

		public readonly GameData Data;
		public readonly List<string> Logs = new List<string>();
		/// <summary>Each request answered, as "METHOD /path".</summary>
		public readonly List<string> Requests = new List<string>();
		/// <summary>The asset bundle files, by name, that "GET /bundles/&lt;name&gt;" gives (what "asu" rows name by URL).</summary>
		public readonly Dictionary<string, byte[]> Bundles = new Dictionary<string, byte[]>();
		/// <summary>Whether each request is written to the console (the program sets it; tests don't).</summary>
		public bool Verbose;
		/// <summary>A test's way to take the server down: a request whose path ("/game/&lt;serviceId&gt;") it names gets "503 Service Unavailable".</summary>
		public Func<string, bool> Unavailable;

		public Player Player { get; private set; }

		public int Port { get; private set; }

		/// <summary>
		/// What GAME_SERVER_URL must hold for the game to call this server.
		/// </summary>
		public string Url { get { return "http://127.0.0.1:" + Port; } }

		/// <param name="dataFile">The game data file; by default GameData/gamedata.json beside this program.</param>
		/// <param name="stateFile">Where the player's state is kept between runs; by default nowhere, and the player starts new.</param>
		public GameServerStandIn(string dataFile = null, string stateFile = null)
		{
			Data = new GameData(dataFile ?? Path.Combine(AppContext.BaseDirectory, "GameData", "gamedata.json"));
			_stateFile = stateFile;
			Player = stateFile != null && File.Exists(stateFile)
				? new Player(SharedObject.deserialize(File.ReadAllBytes(stateFile)))
				: Player.New(Data);
			_services = Services();
		}

		/// <summary>
		/// Starts on a free port.
		/// </summary>
		public void Start()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Start(port);
		}

		public void Start(int port)
		{
			_listener = new HttpListener();
			_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			_listener.Start();
			Port = port;
			HttpListener listener = _listener;
			Task.Run(async () =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext context;
					try { context = await listener.GetContextAsync(); }
					catch (Exception) { break; }
					_ = Task.Run(() => Serve(context));
				}
			});
		}

		public void Stop()
		{
			if (_listener != null)
			{
				_listener.Close();
				_listener = null;
			}
		}

		public void Dispose()
		{
			Stop();
		}

		private void Serve(HttpListenerContext context)
		{
			try
			{
				if (Unavailable != null && Unavailable(context.Request.Url.AbsolutePath))
				{
					context.Response.StatusCode = 503;
					context.Response.Close();
					return;
				}
				var body = new MemoryStream();
				context.Request.InputStream.CopyTo(body);
				byte[] reply = Handle(context.Request.HttpMethod, context.Request.Url.AbsolutePath, context.Request.ContentType, body.ToArray());
				context.Response.StatusCode = reply == null ? 404 : 200;
				context.Response.ContentType = "application/octet-stream";
				if (reply != null)
					context.Response.OutputStream.Write(reply, 0, reply.Length);
				context.Response.Close();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("Game server stand-in: " + e.Message);
				context.Response.Abort();
			}
		}

		/// <summary>
		/// Answers one HTTP request: the game data blob, a service call, or null (not found).
		/// </summary>
		public byte[] Handle(string method, string path, string contentType, byte[] body)
		{
			if (Verbose)
				Console.WriteLine("[Server] " + method + " " + path);
			lock (Requests)
				Requests.Add(method + " " + path);
			if (method == "GET" && path == "/gamedata/" + Data.Version)
				return Data.Blob;
			byte[] bundle;
			if (method == "GET" && path.StartsWith("/bundles/") && Bundles.TryGetValue(path.Substring("/bundles/".Length), out bundle))
				return bundle;
			if (method != "POST" || !path.StartsWith("/game/"))
				return null;
			byte[] d = FormField(contentType, body, "d");
			return d == null ? ErrorReply("the request has no field [d]") : Call(path.Substring("/game/".Length), SharedObject.deserialize(d));
		}

		/// <summary>
		/// Answers one service call. Calls that carry a session ("t") must carry this player's.
		/// </summary>
		public byte[] Call(string serviceId, SharedObject request)
		{
			lock (_lock)
			{
				try
				{
					Func<SharedObject, SharedObject> service;
					if (!_services.TryGetValue(serviceId, out service))
						throw new ServiceError("unknown service [" + serviceId + "]");
					ObjectVar input = request.ObjectVar;
					if (serviceId != "aios" && input.getString("t") != null
						&& (input.getString("u") != Player.U.getString("usrid") || input.getString("t") != Player.U.getString("usrt")))
						throw new ServiceError("unknown session");
					SharedObject reply = service(request);
					// The game downloads the data again, from "d_ap", when it holds an older version.
					if (serviceId != "aios" && input.getString("dvi") != null && input.getString("dvi") != Data.Version)
					{
						reply.ObjectVar.set("udver", true);
						reply.ObjectVar.set("d_ap", "/gamedata/" + Data.Version);
					}
					if (_stateFile != null)
						File.WriteAllBytes(_stateFile, Player.State.serialize());
					return reply.serialize();
				}
				catch (Exception e)
				{
					if (!(e is ServiceError))
						Console.Error.WriteLine("Game server stand-in: [" + serviceId + "] " + e);
					return ErrorReply(e.Message);
				}
			}
		}

		private static byte[] ErrorReply(string message)
		{
			return Encoding.UTF8.GetBytes("*" + message);
		}

		/// <summary>
		/// The value of one field of a multipart/form-data body; any other body is taken as the value.
		/// </summary>
		public static byte[] FormField(string contentType, byte[] body, string name)
		{
			int at = contentType == null ? -1 : contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (at < 0)
				return body;
			string boundary = contentType.Substring(at + "boundary=".Length).Split(';')[0].Trim().Trim('"');
			byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
			byte[] headersEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
			int part = IndexOf(body, delimiter, 0);
			while (part >= 0)
			{
				int start = part + delimiter.Length;
				int next = IndexOf(body, delimiter, start);
				int content = IndexOf(body, headersEnd, start);
				if (next < 0)
					break;
				if (content >= 0 && content < next)
				{
					string headers = Encoding.UTF8.GetString(body, start, content - start);
					if (headers.Contains("name=\"" + name + "\"") || headers.Contains("name=" + name + ";") || headers.EndsWith("name=" + name))
					{
						// The part's bytes end before the CRLF that precedes the next delimiter.
						int end = Math.Max(content + 4, next - 2);
						return body.AsSpan(content + 4, end - content - 4).ToArray();
					}
				}
				part = next;
			}
			return null;
		}

		private static int IndexOf(byte[] data, byte[] pattern, int from)
		{
			int found = data.AsSpan(from).IndexOf(pattern);
			return found < 0 ? -1 : found + from;
		}
	}
}
