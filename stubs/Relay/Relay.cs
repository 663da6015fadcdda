// Stand-in for the online game's server (not its code): a console program on 127.0.0.1 that passes each line
// a client sends to every other client. Usage: dotnet run --project stubs/Relay -- [port]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

static class Relay
{
	static readonly List<StreamWriter> clients = new List<StreamWriter>();

	static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 7777;
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Console.WriteLine($"relay listening on 127.0.0.1:{port}");
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			new Thread(() => Serve(client)) { IsBackground = true }.Start();
		}
	}

	static void Serve(TcpClient client)
	{
		StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
		lock (clients)
			clients.Add(writer);
		Console.WriteLine("client joined");
		try
		{
			StreamReader reader = new StreamReader(client.GetStream());
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				lock (clients)
					foreach (StreamWriter other in clients)
						if (other != writer)
							other.WriteLine(line);
			}
		}
		catch (IOException) { }
		lock (clients)
			clients.Remove(writer);
		Console.WriteLine("client left");
	}
}
