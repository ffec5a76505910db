// Stands in for the Level Portal server (a game's server: not here).
// The HTTP side: an HttpListener on 127.0.0.1 that answers the paths the game asks for:
//   /smuggle_truck/backend/connectionTest.html (the game's connection test),
//   /smuggle_truck/backend/<folder>/<action>/<key>:<value>/.../.xml (URLBuilder's URLs: values form-url-encoded;
//   setData and isNameUnique POST form fields), answered by Portal,
//   /files/banner/banner.png (the news banner: a blank PNG).
// Requests are answered one at a time on one thread; anything else gets 404.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace LevelPortal
{
	internal sealed class PortalServer : IDisposable
	{
		const string BackendPath = "/smuggle_truck/backend/";
		const string BannerPath = "/files/banner/banner.png";

		readonly HttpListener listener = new HttpListener();
		readonly Thread thread;
		readonly Portal portal = new Portal();
		readonly byte[] banner = Png.Blank(256, 64);

		// on a free port of 127.0.0.1
		internal PortalServer() : this(FreePort()) { }

		internal PortalServer(int port)
		{
			BaseUrl = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(BaseUrl);
			listener.Start();
			thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		// The portal's address, "http://127.0.0.1:<port>/": the game's base URL is BaseUrl + "smuggle_truck/backend/",
		// the news banner's BaseUrl + "files/banner/banner.png".
		internal string BaseUrl { get; private set; }

		public void Dispose()
		{
			listener.Close();
			thread.Join();
		}

		static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return; // closed
				}
				try
				{
					Answer(context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("Level Portal stand-in: " + e);
					try { Send(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { }
				}
			}
		}

		void Answer(HttpListenerContext context)
		{
			string path = context.Request.RawUrl;
			int query = path.IndexOf('?');
			if (query >= 0) path = path.Substring(0, query);

			if (path == BannerPath)
			{
				Send(context, 200, "image/png", banner);
				return;
			}
			if (path == BackendPath + "connectionTest.html")
			{
				Send(context, 200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes("<html><body>OK</body></html>\n"));
				return;
			}
			if (path.StartsWith(BackendPath))
			{
				string reply = Reply(path.Substring(BackendPath.Length).Split('/'), context.Request);
				if (reply != null)
				{
					Send(context, 200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(reply));
					return;
				}
			}
			Send(context, 404, "text/plain", Encoding.UTF8.GetBytes("Not found\n"));
		}

		// parts: <folder>, <action>, <key>:<value>..., ".xml"
		string Reply(string[] parts, HttpListenerRequest request)
		{
			if (parts.Length < 3 || parts[parts.Length - 1] != ".xml") return null;
			Dictionary<string, string> args = new Dictionary<string, string>();
			for (int i = 2; i < parts.Length - 1; i++)
			{
				int colon = parts[i].IndexOf(':');
				if (colon < 0) return null;
				args[parts[i].Substring(0, colon)] = WebUtility.UrlDecode(parts[i].Substring(colon + 1));
			}
			string body;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			NameValueCollection form = HttpUtility.ParseQueryString(body);
			return portal.Reply(parts[0] + "/" + parts[1], args, form);
		}

		static void Send(HttpListenerContext context, int status, string contentType, byte[] body)
		{
			HttpListenerResponse response = context.Response;
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}
	}
}
