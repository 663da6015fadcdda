using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class OnlineTests : Match
{
	[Fact]
	public void TheDealerSendsBothHandsAndItsMovesAndTakesTheOtherSidesDraw()
	{
		TcpListener relay = new TcpListener(IPAddress.Loopback, 0);
		relay.Start();
		string server = "127.0.0.1:" + ((IPEndPoint)relay.LocalEndpoint).Port;
		System.Threading.Tasks.Task<TcpClient> accepted = relay.AcceptTcpClientAsync();
		Start("seed=2", "onlinemode=true", "isMyTurn=true", "server=" + server);
		// A locale whose decimal separator is the comma that separates a move's numbers.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		using TcpClient other = accepted.Result;
		StreamReader fromGame = new StreamReader(other.GetStream());
		StreamWriter toGame = new StreamWriter(other.GetStream()) { AutoFlush = true };

		// Replaying the hands on a fresh bag, as the other side does, gives this side's racks.
		var bag = Enumerable.Range(0, 7).SelectMany(u => Enumerable.Range(u, 7 - u).Select(l => "" + u + l)).ToList();
		foreach (string hand in new[] { fromGame.ReadLine(), fromGame.ReadLine() })
		{
			int seat = hand.StartsWith("H1") ? 0 : 1;
			var ids = hand.Split('-').Skip(1).Select(i => { string id = bag[int.Parse(i)]; bag.RemoveAt(int.Parse(i)); return id; });
			Assert.Equal(Rack(seat).Cast<Transform>().Select(t => t.GetComponent<TileInfo>().id).OrderBy(x => x), ids.OrderBy(x => x));
		}

		Transform opening = PC.firstTile.transform;
		Drag(opening, GameObject.Find("First").transform);
		string move = fromGame.ReadLine();
		Assert.StartsWith("M" + opening.GetComponent<TileInfo>().id + "#", move);
		Assert.Equal(PC.pipPlacer_1.position.x, float.Parse(move.Split('#')[3].Split(',')[0], CultureInfo.InvariantCulture));
		Assert.Equal(1, PC.currentPlayer);

		int held = Rack(1).childCount, left = GI.tileBag.Count;
		toGame.WriteLine("D3");
		Run("wait 0.5");
		Assert.Equal(held + 1, Rack(1).childCount);
		Assert.Equal(left - 1, GI.tileBag.Count);
		Assert.Equal(0, PC.currentPlayer);

		PC.NextPlayer();
		Transform reply = Rack(1).GetChild(0);
		toGame.WriteLine($"M{reply.GetComponent<TileInfo>().id}#-12.5,1,0#0,90,0#-17.5,1,0#0,90,0#7.5,1,0#0,90,0#{Pip(2)}#{Pip(2)}#1");
		Run("wait 0.5");
		Assert.True(Vector3.Distance(new Vector3(-12.5f, 1, 0), reply.position) < 0.01f);
		Assert.Equal(0, PC.currentPlayer);

		GUINavegation.disconnect = true;
		Run("wait 0.1");
		Assert.Null(fromGame.ReadLine());
		relay.Stop();
	}
}
