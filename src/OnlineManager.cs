using UnityEngine;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// The link to the other player through the game's server: one line per message, the first letter
/// saying what it is (H hand, M move, C continue, D draw, P pass at an empty bag). The connection is
/// static so it outlives scene loads.
/// </summary>
public class OnlineManager : MonoBehaviour
{
	public static string newHand0 = string.Empty;
	public static string newHand1 = string.Empty;
	public static string newMove = string.Empty;
	public static bool keepPlaying;
	public static string server = "127.0.0.1:7777";

	static TcpClient client;
	static StreamWriter writer;
	static ConcurrentQueue<string> received = new ConcurrentQueue<string>();

	void Start()
	{
		if(GUISettingss.onlinemode)
			Connect();
	}

	static void Connect()
	{
		if(client != null)
			return;

		string[] address = server.Split(':');
		client = new TcpClient(address[0], int.Parse(address[1]));
		writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
		StreamReader reader = new StreamReader(client.GetStream());
		new Thread(() =>
		{
			try
			{
				string line;
				while((line = reader.ReadLine()) != null)
					received.Enqueue(line);
			}
			catch(IOException) { }
			catch(System.ObjectDisposedException) { }
		}) { IsBackground = true }.Start();
	}

	void Send(string message)
	{
		Connect();
		writer.WriteLine(message);
	}

	public void SendHand(string hand)
	{
		Send("H" + hand);
	}

	public void SendMove(string move)
	{
		Send("M" + move);
	}

	public void SendContinuePlaying()
	{
		Send("C");
	}

	public void SendDraw(int index)
	{
		Send("D" + index);
	}

	public void SendPass()
	{
		Send("P");
	}

	void Update()
	{
		if(GUINavegation.disconnect)
		{
			GUINavegation.disconnect = false;
			if(client != null)
				client.Close();
			client = null;
		}

		string line;
		// A move waits until PlayerContoller has taken the one before it, and the next match's hands
		// wait until this match's scene is gone.
		while(newMove == string.Empty && received.TryPeek(out line))
		{
			if(line[0] == 'H' && Camera.main.GetComponent<GameInfo>().endGame)
				break;
			received.TryDequeue(out line);
			string body = line.Substring(1);
			if(line[0] == 'H' && body.StartsWith("1"))
				newHand1 = body;
			else if(line[0] == 'H')
				newHand0 = body;
			else if(line[0] == 'M')
				newMove = body;
			else if(line[0] == 'C')
				keepPlaying = true;
			else if(line[0] == 'D')
			{
				// The other side drew for itself, which is seat 2 here; the same index keeps both
				// bags equal.
				PlayerContoller PC = Camera.main.GetComponent<PlayerContoller>();
				PC.transform.Find("Add Tile").GetComponent<AddTile>().Add(int.Parse(body));
				if(!GUISettingss.keepStealing)
					PC.NextPlayer();
			}
			else if(line[0] == 'P')
				Camera.main.GetComponent<PlayerContoller>().transform.Find("Add Tile").GetComponent<AddTile>().CheckAllPlayersRack();
		}
	}
}
