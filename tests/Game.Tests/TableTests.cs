/*
 * Tests table behaviour. In pass-and-play both racks start face down, Flip turns up the current
 * seat's rack, and each turn plays a "passAndPlayTurns" sound naming the seat. The waiting seat's
 * tiles are tinted darker. Dragging the chain must move every chain tile and both end placers by
 * one shared offset, and tiles must still lay on the moved ends.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class TableTests : Match
{
	/// <summary>
	/// Face down means a local z rotation strictly between 90 and 270 degrees.
	/// </summary>
	static bool FaceDown(Transform t) => t.localEulerAngles.z > 90 && t.localEulerAngles.z < 270;
	/// <summary>
	/// Reads "_Color" from the first material only.
	/// </summary>
	static Color Tint(Transform t) => t.GetComponent<Renderer>().materials[0].colors["_Color"];

	[Fact]
	public void PassAndPlayHidesRacksFlipsTheSeatOnTurnAndCallsEachSeat()
	{
		// players=1,1,0,0 seats two players.
		Start("seed=2", "passAndPlay=true", "players=1,1,0,0");
		Run("wait 0.1");
		Assert.All(Rack(0).Cast<Transform>().Concat(Rack(1).Cast<Transform>()), t => Assert.True(FaceDown(t)));
		Assert.Contains("passAndPlayTurns 1", AudioSource.played);
		ClickButton("Flip");
		Assert.All(Rack(0).Cast<Transform>(), t => Assert.False(FaceDown(t)));

		Drag(PC.firstTile.transform, GameObject.Find("First").transform);
		Assert.Equal(1, PC.currentPlayer);
		Assert.Equal("passAndPlayTurns 2", AudioSource.played.Last());
		// After the turn passes, the waiting seat's tiles have red 0.5 and the active seat's tiles
		// have 1.
		Assert.All(Rack(0).Cast<Transform>(), t => Assert.Equal(0.5f, Tint(t).r));
		Assert.All(Rack(1).Cast<Transform>(), t => Assert.Equal(1f, Tint(t).r));
		ClickButton("Flip");
		Transform tile = Fitting(1, true);
		Drag(tile, PC.pipPlacer_1.Find("Main"));
		Assert.True(tile.GetComponent<TileInfo>().isPlaced);
		Assert.Equal(0, PC.currentPlayer);
	}

	[Fact]
	public void DraggingTheChainMovesItWithBothEnds()
	{
		Start("seed=2");
		UntilHumanTurn();
		// Chain tiles in chain order, then end 1's placer, then end 2's.
		Vector3[] before = GameInfo.chainList.Select(g => g.transform.position).Append(PC.pipPlacer_1.position).Append(PC.pipPlacer_2.position).ToArray();
		Vector3 from = Camera.main.WorldToScreenPoint(GameInfo.chainList[0].transform.position);
		Run($"drag {from.x} {from.y} {from.x + 60} {from.y + 60}", "wait 0.5");
		Vector3[] after = GameInfo.chainList.Select(g => g.transform.position).Append(PC.pipPlacer_1.position).Append(PC.pipPlacer_2.position).ToArray();
		Vector3 shift = after[0] - before[0];
		// A drag up and to the right on screen must move the chain by more than 10 in world x and
		// z.
		Assert.True(shift.x > 10 && shift.z > 10);
		// Every chain tile and both placers must move by the same offset, within 0.01.
		Assert.All(Enumerable.Range(0, before.Length), i => Assert.True(Vector3.Distance(after[i] - before[i], shift) < 0.01f));

		Transform tile = Fitting(0, true);
		int end = Fits(tile, Pip(1)) ? 1 : 2;
		Transform placer = end == 1 ? PC.pipPlacer_1 : PC.pipPlacer_2;
		// A tile must still lay on an anchor of the moved end.
		Drag(tile, OpenAnchor(placer));
		Assert.True(tile.GetComponent<TileInfo>().isPlaced);
	}
}
