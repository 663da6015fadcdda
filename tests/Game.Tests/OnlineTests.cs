using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class OnlineTests : Match, System.IDisposable
{
	readonly TcpListener relay = new TcpListener(IPAddress.Loopback, 0);
	StreamReader fromGame;
	StreamWriter toGame;

	// The dealing side, linked to this test as the other side.
	void StartDealer()
	{
		relay.Start();
		System.Threading.Tasks.Task<TcpClient> accepted = relay.AcceptTcpClientAsync();
		Start("seed=2", "onlinemode=true", "isMyTurn=true", "server=127.0.0.1:" + ((IPEndPoint)relay.LocalEndpoint).Port);
		TcpClient other = accepted.Result;
		other.ReceiveTimeout = 5000;
		fromGame = new StreamReader(other.GetStream());
		toGame = new StreamWriter(other.GetStream()) { AutoFlush = true };
	}

	// Closes the link even when a test fails, so the next one connects afresh.
	public void Dispose()
	{
		GUINavegation.disconnect = true;
		Run("wait 0.1");
		relay.Stop();
	}

	[Fact]
	public void TheDealerSendsBothHandsAndItsMovesAndTakesTheOtherSidesDraw()
	{
		StartDealer();
		// A locale whose decimal separator is the comma that separates a move's numbers.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");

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

		Dispose();
		Assert.Null(fromGame.ReadLine());
	}

	[Fact]
	public void APassAtAnEmptyBagReachesTheOtherSideAndComesBack()
	{
		StartDealer();
		Drag(PC.firstTile.transform, GameObject.Find("First").transform);
		foreach (Transform tile in Enumerable.Range(0, 2).SelectMany(s => Rack(s).Cast<Transform>()).ToList())
			tile.parent = null;
		Give(0, 0, 5);
		Give(1, 1, 1);
		Give(1, 3, 3);
		GI.tileBag.Clear();

		// The other side has nothing for 5 and 0 and passes; this side's 05 fits.
		SetPips(5, 0);
		toGame.WriteLine("P");
		Run("wait 0.5");
		Assert.Equal(0, PC.currentPlayer);

		// Nothing here fits 3, the other side's 33 does: the click passes on both sides.
		SetPips(3, 3);
		Run($"click {At(PC.transform.Find("Add Tile").position)}", "wait 0.5");
		Assert.Equal(1, PC.currentPlayer);
		Assert.False(GI.endGame);
		string line;
		while ((line = fromGame.ReadLine()) != "P")
			Assert.Matches("^[HM]", line);
	}
}
