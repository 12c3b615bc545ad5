// Stand-in for the web sites the Internet plugins read (weather, horoscope, RSS feeds, linked pages,
// podcast enclosures, OPML directories): they cannot be reached from this machine. It is an HTTP proxy
// on 127.0.0.1 that answers every proxied GET from a folder of pages that a run or a test writes.
// The program reaches it through its own "Proxy" settings (ProxyUsed=True, ProxyAddress=127.0.0.1,
// ProxyPort=<port>).
//
// Usage: mono WebStandIn.exe <pagesFolder> <port>      (runs until Enter is pressed or the process ends)
//
// Page files: a request for http://<host>[:<port>]/<path>[?<query>] is answered with the bytes of
//   <pagesFolder>/<host>/<path>[?<query>]
// where host, path and query are taken as sent in the request line, and every character other than
// A-Z a-z 0-9 - . _ and / is written as %XX (upper-case hex of its UTF-8 bytes); so ':' '?' '*' '&' '='
// '$' '%' become %3A %3F %2A %26 %3D %24 %25. A path that is empty or ends in '/' gets "index.html".
// Example: http://xml.weather.com/weather/local/USNY0996?cc=*&dayf=2 is read from
//   <pagesFolder>/xml.weather.com/weather/local/USNY0996%3Fcc%3D%2A%26dayf%3D2
// PageFile(folder, url) gives that name. A missing file gets 404 Not Found, anything but GET 501.
// Files are sent as they are (binary-safe), with Content-Length, and the connection is closed.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace WebStandIn
{
	/// <summary>
	/// An HTTP proxy on 127.0.0.1 answering GET requests from a folder of page files.
	/// </summary>
	public class WebStandIn
	{
		private string			folder;
		private int				port;
		private TcpListener		listener;
		private Thread			thread;

		static void Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.WriteLine("usage: WebStandIn <pagesFolder> <port>");
				return;
			}
			WebStandIn web = new WebStandIn(args[0], int.Parse(args[1]));
			web.Start();
			Console.WriteLine("Web stand-in on 127.0.0.1:" + web.Port + " serving " + Path.GetFullPath(args[0]));
			// Without a console (started in the background) ReadLine returns null at once: then wait for ever.
			if (Console.ReadLine() == null)
				Thread.Sleep(Timeout.Infinite);
			web.Stop();
		}

		/// <summary>
		/// Folder of page files and the port to listen on (0 picks a free port, see Port).
		/// </summary>
		public WebStandIn(string Folder, int Port)
		{
			folder = Folder;
			port = Port;
		}

		/// <summary>
		/// The port the proxy listens on.
		/// </summary>
		public int Port
		{
			get { return port; }
		}

		/// <summary>
		/// Starts listening on 127.0.0.1.
		/// </summary>
		public void Start()
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			port = ((IPEndPoint)listener.LocalEndpoint).Port;
			thread = new Thread(new ThreadStart(Listen));
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Stops listening.
		/// </summary>
		public void Stop()
		{
			listener.Stop();
		}

		/// <summary>
		/// The page file that answers a request for Url (see the top of this file).
		/// </summary>
		public static string PageFile(string Folder, string Url)
		{
			string rest = Url;
			int i = rest.IndexOf("://");
			if (i >= 0)
				rest = rest.Substring(i + 3);
			i = rest.IndexOf('/');
			string host = i < 0 ? rest : rest.Substring(0, i);
			string path = i < 0 ? "" : rest.Substring(i + 1);
			if (path.Length == 0 || path.EndsWith("/"))
				path += "index.html";
			return Path.Combine(Path.Combine(Folder, Escape(host)), Escape(path).Replace('/', Path.DirectorySeparatorChar));
		}

		private static string Escape(string Text)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(Text))
			{
				char c = (char)b;
				if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '.' || c == '_' || c == '/')
					sb.Append(c);
				else
					sb.Append("%" + b.ToString("X2"));
			}
			return sb.ToString();
		}

		private void Listen()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(new WaitCallback(Answer), client);
			}
		}

		private void Answer(object State)
		{
			TcpClient client = (TcpClient)State;
			try
			{
				NetworkStream stream = client.GetStream();
				string requestLine = ReadLine(stream);
				// The headers are read and not used.
				while (ReadLine(stream).Length > 0)
				{
				}
				string[] parts = requestLine.Split(' ');
				if (parts.Length < 2 || parts[0] != "GET")
				{
					Reply(stream, "501 Not Implemented", Encoding.ASCII.GetBytes("Only GET is served."));
					Console.WriteLine(requestLine + " -> 501");
					return;
				}
				string file = PageFile(folder, parts[1]);
				if (File.Exists(file))
				{
					Reply(stream, "200 OK", File.ReadAllBytes(file));
					Console.WriteLine("GET " + parts[1] + " -> 200 " + file);
				}
				else
				{
					Reply(stream, "404 Not Found", Encoding.ASCII.GetBytes("No page file " + file));
					Console.WriteLine("GET " + parts[1] + " -> 404 " + file);
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("WebStandIn: " + e.Message);
			}
			finally
			{
				client.Close();
			}
		}

		private static string ReadLine(Stream Input)
		{
			StringBuilder sb = new StringBuilder();
			int b;
			while ((b = Input.ReadByte()) >= 0 && b != '\n')
				if (b != '\r')
					sb.Append((char)b);
			return sb.ToString();
		}

		private static void Reply(Stream Output, string Status, byte[] Body)
		{
			byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + Status + "\r\nContent-Type: application/octet-stream\r\nContent-Length: " + Body.Length + "\r\nConnection: close\r\n\r\n");
			Output.Write(head, 0, head.Length);
			Output.Write(Body, 0, Body.Length);
			Output.Flush();
		}
	}
}
