/*
 * Tests drawing with the Add Tile control on the human's turn when nothing fits: one draw and a
 * pass, drawing until a tile fits with keepStealing, and passing with the bag empty. NothingFits
 * sets both ends to a pip the human lacks, and ClickAddTile clicks that control and waits half a
 * second.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DrawTests : Match
{
	// The human's turn with both ends showing a pip that the human lacks and the computer holds.
	void NothingFits(params string[] settings)
	{
		Start(settings.Append("iRackCount=3").ToArray());
		UntilHumanTurn();
		// The pip must be one seat 1 can match, so passing the turn leaves a seat that can play.
		int missing = Enumerable.Range(0, 7).First(p => !Rack(0).Cast<Transform>().Any(t => Fits(t, p)) && Rack(1).Cast<Transform>().Any(t => Fits(t, p)));
		PC.pipPlacer_1.GetComponent<PlacerInfo>().pipData = PC.pipPlacer_2.GetComponent<PlacerInfo>().pipData = missing;
	}

	void ClickAddTile() => Run($"click {At(PC.transform.Find("Add Tile").position)}", "wait 0.5");

	[Fact]
	public void ClickingAddTileDrawsOneAndPassesTheTurn()
	{
		NothingFits();
		int bag = GI.tileBag.Count;
		ClickAddTile();
		// Three dealt tiles plus one drawn.
		Assert.Equal(4, Rack(0).childCount);
		Assert.Equal(bag - 1, GI.tileBag.Count);
		Assert.Equal(1, PC.currentPlayer);
	}

	[Fact]
	public void KeepStealingDrawsUntilATileFitsThenClicksDoNothing()
	{
		NothingFits("keepStealing=true");
		while (Fitting(0, true) == null)
		{
			ClickAddTile();
			// With keepStealing each draw keeps the turn at seat 0 until a tile fits.
			Assert.Equal(0, PC.currentPlayer);
		}
		int held = Rack(0).childCount;
		ClickAddTile();
		Assert.Equal(held, Rack(0).childCount);
		Assert.Equal(0, PC.currentPlayer);
	}

	[Fact]
	public void WithTheBagEmptyTheClickPassesTheTurn()
	{
		NothingFits();
		GI.tileBag.Clear();
		ClickAddTile();
		// With nothing to draw the rack stays at 3, yet the turn passes and the game goes on.
		Assert.Equal(3, Rack(0).childCount);
		Assert.Equal(1, PC.currentPlayer);
		Assert.False(GI.endGame);
	}
}
