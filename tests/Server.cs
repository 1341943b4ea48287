using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

// The stand-in game server, started once in this process on a free loopback port.
public static class Server
{
	static string uri;

	public static string Uri
	{
		get
		{
			if (uri != null) return uri;
			// A port found free may be taken before the server binds it: then another is tried.
			for (int attempt = 0; attempt < 5 && uri == null; attempt++)
			{
				int port = ClosedPort();
				new Thread(() => GameServer.Program.Main(new[] { port.ToString() })) { IsBackground = true }.Start();
				for (int i = 0; i < 100 && uri == null; i++)
				{
					try { using (var c = new TcpClient("127.0.0.1", port)) uri = "http://127.0.0.1:" + port; }
					catch (SocketException) { Thread.Sleep(50); }
				}
			}
			return uri;
		}
	}

	public static int ClosedPort()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}
}
