/*
 * Tests the human seat's moves in a seed 2 match. The first test lays the opening tile by dragging
 * it onto "First", and a tile matching neither end snaps back without passing the turn. A matching
 * tile then lands on its anchor and exposes its other pip. The second test lays a fitting tile by
 * double-clicking it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HumanTests : Match
{
	[Fact]
	public void DraggingLaysTheOpeningTileThenAMatchingTileAndANonMatchingOneGoesBack()
	{
		Start("seed=2");
		Transform opening = PC.firstTile.transform;
		Drag(opening, GameObject.Find("First").transform);
		Assert.Equal(new[] { opening.gameObject }, GameInfo.chainList);
		// Both ends show 6 after the opening tile is laid.
		Assert.Equal(6, Pip(1));
		Assert.Equal(6, Pip(2));
		Assert.Equal(1, PC.currentPlayer);

		UntilHumanTurn();
		// Fitting returns null if every tile fits, and Drag would then throw.
		Transform wrong = Fitting(0, false);
		Vector3 home = wrong.localPosition;
		Drag(wrong, PC.pipPlacer_1.Find("Main"));
		Assert.Equal(home, wrong.localPosition);
		Assert.Equal(0, PC.currentPlayer);

		Transform tile = Fitting(0, true);
		// A tile fitting both ends goes to end 1.
		int end = Fits(tile, Pip(1)) ? 1 : 2;
		Transform placer = end == 1 ? PC.pipPlacer_1 : PC.pipPlacer_2;
		TileInfo info = tile.GetComponent<TileInfo>();
		// The first anchor with an enabled collider, skipping "UpAux"; a double also skips "Main",
		// though doubles are dragged to "Up" below.
		Transform anchor = placer.Cast<Transform>().First(a => a.GetComponent<Collider>().enabled && a.name != "UpAux" && (info.upperValue != info.lowerValue || a.name != "Main"));
		// The half not matching the end becomes the new end: a 6-2 laid on an end of 6 leaves 2.
		int other = info.upperValue == Pip(end) ? info.lowerValue : info.upperValue;
		Drag(tile, info.upperValue == info.lowerValue ? placer.Find("Up") : anchor);
		Assert.True(info.isPlaced);
		Assert.Equal(other, Pip(end));
		Assert.Equal(1, PC.currentPlayer);
	}

	[Fact]
	public void DoubleClickingAFittingTileLaysIt()
	{
		Start("seed=2");
		UntilHumanTurn();
		Transform tile = Fitting(0, true);
		Run($"dclick {At(tile.position)}", "wait 0.5");
		Assert.True(tile.GetComponent<TileInfo>().isPlaced);
		Assert.Contains(tile.gameObject, GameInfo.chainList);
		Assert.Equal(1, PC.currentPlayer);
	}
}
