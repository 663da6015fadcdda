/*
 * Checks how the board lays out and restores the chain: the R key lays it out again from the
 * opening tile, a boxed-in end is rearranged, Space rebuilds a saved game, and the mirror, racks
 * and GUI follow the camera and screen size. Bounds and Gap treat each tile as a flat 5 by 10
 * footprint on the xz plane, so tile geometry can be checked without colliders. Gap is positive
 * when two tiles stand apart, zero when they share an edge and negative when they overlap.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class BoardTests : Match
{
	/// <summary>
	/// Opposite corners ±(2.5, 0, 5) are turned by the tile's rotation, which holds only for
	/// right-angle turns; a tile at the origin turned 90° about y maps (2.5, 0, 5) to (5, 0, -2.5),
	/// giving x from -5 to 5 and z from -2.5 to 2.5.
	/// </summary>
	static (Vector3 min, Vector3 max) Bounds(GameObject tile)
	{
		Vector3 a = tile.transform.position + tile.transform.rotation * new Vector3(2.5f, 0, 5), b = tile.transform.position - tile.transform.rotation * new Vector3(2.5f, 0, 5);
		return (new Vector3(System.Math.Min(a.x, b.x), 0, System.Math.Min(a.z, b.z)), new Vector3(System.Math.Max(a.x, b.x), 0, System.Math.Max(a.z, b.z)));
	}

	/// <summary>
	/// The larger of the x and z separations; unturned tiles centred at z 0 and z 10 give bmin.z -
	/// amax.z = 5 - 5 = 0 and -5 on x, so Gap is 0 and they touch.
	/// </summary>
	static float Gap(GameObject a, GameObject b)
	{
		var (amin, amax) = Bounds(a);
		var (bmin, bmax) = Bounds(b);
		return System.Math.Max(System.Math.Max(amin.x - bmax.x, bmin.x - amax.x), System.Math.Max(amin.z - bmax.z, bmin.z - amax.z));
	}

	// Computer seats play while the human passes, until the chain is this long.
	void LongChain(int length)
	{
		// Up to 200 half-second steps; the method also returns when the game ends or the steps run
		// out, whatever the chain's length.
		Start("iPlayerCount=4", "seed=3");
		for (int i = 0; i < 200 && !GI.endGame; i++)
		{
			// Only a settled human turn counts: seat 0, no opening tile pending, not a computer
			// seat and not waiting between pass-and-play hands.
			bool humanTurn = PC.currentPlayer == 0 && PC.firstTile == null && !PC.isAI && !PC.passAndPlayWait;
			if (humanTurn && GameInfo.chainList.Count >= length)
				return;
			if (humanTurn)
				PC.NextPlayer();
			Run("wait 0.5");
		}
	}

	[Fact]
	public void KeyRLaysTheChainOutFromTheOpeningTileTurningItsCorners()
	{
		LongChain(11);
		Run("key R", "wait 0.1");
		// After R the opening tile must sit back on the board's position.
		Assert.True(Vector3.Distance(GI.firstTile.transform.position, PC.board.position) < 0.01f);
		var chain = GameInfo.chainList;
		for (int i = 0; i < chain.Count; i++)
			for (int j = i + 1; j < chain.Count; j++)
				Assert.True(Gap(chain[i], chain[j]) > -0.01f, $"tiles {i} and {j} overlap");
		for (int i = 1; i < chain.Count; i++)
			Assert.True(System.Math.Abs(Gap(chain[i - 1], chain[i])) < 0.01f, $"tiles {i - 1} and {i} do not touch");
		// At least one tile between the two ends has left the z = 0 row, so the layout turned a
		// corner.
		Assert.Contains(chain.Skip(1).Take(chain.Count - 2), t => t.transform.position.z != 0);
	}

	[Fact]
	public void AnEndBoxedInByLaidTilesIsRearranged()
	{
		Start("seed=2");
		UntilHumanTurn();
		Vector3 from = Camera.main.WorldToScreenPoint(GI.firstTile.transform.position);
		// Dragging 60 pixels right and up moves the opening tile more than 10 units off the board
		// before the end is boxed in.
		Run($"drag {from.x} {from.y} {from.x + 60} {from.y + 60}", "wait 0.5");
		Assert.True(Vector3.Distance(GI.firstTile.transform.position, PC.board.position) > 10);
		GameObject[] blockers = GI.tileBag.Take(5).ToArray();
		for (int i = 0; i < 5; i++)
			blockers[i].transform.position = PC.pipPlacer_2.Find(Scenes.Anchors[i]).position;
		PC.StartCoroutine(PC.pipPlacer_2.GetComponent<PlacerInfo>().CheckAdjacentTiles());
		Run("wait 2.5");
		Assert.True(Vector3.Distance(GI.firstTile.transform.position, PC.board.position) < 0.01f);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void SpaceRebuildsTheSavedRacksChainPipsAndTurn(bool secondRackEmpty)
	{
		Start("seed=2");
		UntilHumanTurn();
		// Fitting(0, true) is a tile in seat 0's rack that can be laid; seat 1's tiles are moved
		// over first when that rack is to be left empty.
		Transform tile = Fitting(0, true);
		if (secondRackEmpty)
			foreach (Transform t in Rack(1).Cast<Transform>().ToList())
				t.parent = Rack(0);
		Run($"dclick {At(tile.position)}", "wait 0.5");
		// Encodes each rack's sorted tile ids, the chain's ids with their positions, both end pips
		// and the current player, so one string comparison covers everything Space must rebuild.
		string Snapshot() => string.Join(";", Enumerable.Range(0, 2).Select(s => string.Join(",", Rack(s).Cast<Transform>().Select(t => t.GetComponent<TileInfo>().id).OrderBy(x => x))))
			+ "|" + string.Join(",", GameInfo.chainList.Select(g => g.GetComponent<TileInfo>().id + g.transform.position))
			+ "|" + Pip(1) + Pip(2) + PC.currentPlayer;
		string saved = Snapshot();
		Assert.NotEqual(string.Empty, GUISettingss.gameChain);
		Run("key Space", "wait 0.2");
		Assert.Equal(saved, Snapshot());
		Assert.Null(GameObject.Find("First"));
		Run("wait 4");
		Assert.Equal(0, PC.currentPlayer);
	}

	[Fact]
	public void MirrorFollowsTheCameraAndRacksAndGuiKeepToTheScreen()
	{
		Start("screen=800x600", "showInstructions=true");
		Transform mirror = GameObject.Find("Reflection").transform;
		Camera.main.transform.position += new Vector3(3, 0, 4);
		Run("wait 0.1");
		// ToString rounds to two decimals, so the check tolerates float error while requiring x
		// and z to follow the camera and y to stay at -150.
		Assert.Equal(new Vector3(3, -150, 4).ToString(), mirror.position.ToString());
		Vector3 rack = Camera.main.WorldToScreenPoint(GI.playersList[0].position);
		Assert.Equal(400, rack.x, 1);
		Assert.Equal(180, rack.y, 1);
		GUI.Drawn title = GUI.drawn.First(d => d.text == LanguageManager.GetText("GuideTitle"));
		// The title box is 400 wide at 1280 and the 800-pixel screen scales it by 800/1280 =
		// 0.625, giving 250 pixels.
		Assert.Equal(400 * 800 / 1280f, title.rect.width, 1);
	}
}
