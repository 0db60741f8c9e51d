// Stands in for the game's server: an HttpListener on 127.0.0.1 answering the paths the client's
// DataAccessor calls, in the shape WebClient reads ({"res":..,"mVer":{"servertime":..},...}), from the
// master data in Data/ and each player's state kept in memory. Master data answers go out as raw gzip
// bytes without a Content-Encoding header, which is the form WebClient unpacks itself. /Bundle/ serves
// the asset files under Data/Bundle/ (the tips text, the listed BGM; other assets are absent, so the client loads blanks),
// /web/ (and the debug viewer's /html/) a plain page for the web views, and the root one for a look at the server (the load-test bot's).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
	public static class Server
	{
		static HttpListener _listener;
		static readonly object _lock = new object();

		public static string BaseUrl { get; private set; }
		/// <summary>The last request answered, as it arrived (tests read its signature fields).</summary>
		public static Request LastRequest { get; private set; }

		/// <summary>Serves on 127.0.0.1:port (0: a free port, which BaseUrl then names).</summary>
		public static void Start(int port)
		{
			if (port == 0) {
				var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			BaseUrl = "http://127.0.0.1:" + port;
			_listener = new HttpListener();
			_listener.Prefixes.Add(BaseUrl + "/");
			_listener.Start();
			Task.Run(Loop);
		}

		public static void Stop()
		{
			HttpListener l = _listener;
			_listener = null;
			if (l != null)
				l.Close();
		}

		static async Task Loop()
		{
			HttpListener l = _listener;
			while (l != null && l.IsListening) {
				HttpListenerContext ctx;
				try {
					ctx = await l.GetContextAsync();
				}
				catch (Exception) {
					return;
				}
				_ = Task.Run(() => Answer(ctx));
			}
		}

		static void Answer(HttpListenerContext ctx)
		{
			try {
				Request req = Request.Read(ctx.Request);
				byte[] body;
				string type = "application/json";
				lock (_lock) {
					LastRequest = req;
					if (req.Path.StartsWith("/Bundle/")) {
						string file = Path.GetFullPath(Path.Combine(Data.Folder, req.Path.TrimStart('/')));
						if (!file.StartsWith(Data.Folder) || !File.Exists(file)) {
							ctx.Response.StatusCode = 404;
							ctx.Response.Close();
							return;
						}
						body = File.ReadAllBytes(file);
						type = "application/octet-stream";
					}
					else if (req.Path.StartsWith("/web/") || req.Path.StartsWith("/html/") || req.Path == "/") {
						body = Encoding.UTF8.GetBytes("<html><body>" + WebUtility.HtmlEncode(req.Path) + "</body></html>");
						type = "text/html";
					}
					else {
						JsonObject answer = Routes.Handle(req);
						if (answer == null) {
							ctx.Response.StatusCode = 404;
							ctx.Response.Close();
							return;
						}
						if (!answer.ContainsKey("res"))
							answer["res"] = 0;
						answer["mVer"] = new JsonObject { ["servertime"] = Now, ["reload"] = Day };
						body = Encoding.UTF8.GetBytes(answer.ToJsonString());
						if (req.Path.StartsWith("/master/"))
							body = Gzip(body);
					}
				}
				ctx.Response.ContentType = type;
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}
			catch (Exception e) {
				Console.Error.WriteLine(e);
				try {
					ctx.Response.StatusCode = 500;
					ctx.Response.Close();
				}
				catch (Exception) {
				}
			}
		}

		static byte[] Gzip(byte[] data)
		{
			using (var ms = new MemoryStream()) {
				using (var gz = new GZipStream(ms, CompressionLevel.Fastest))
					gz.Write(data, 0, data.Length);
				return ms.ToArray();
			}
		}

		/// <summary>The day (server local time) as a number: a change asks the client to log in again.</summary>
		public static int Day
		{
			get { return (int)(DateTime.Now.Date - new DateTime(2000, 1, 1)).TotalDays; }
		}

		public static int Now
		{
			get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
		}
	}
}
