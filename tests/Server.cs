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
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			var thread = new Thread(() => GameServer.Program.Main(new[] { port.ToString() })) { IsBackground = true };
			thread.Start();
			uri = "http://127.0.0.1:" + port;
			for (int i = 0; i < 100; i++)
			{
				try { using (var c = new TcpClient("127.0.0.1", port)) break; }
				catch (SocketException) { Thread.Sleep(50); }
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
