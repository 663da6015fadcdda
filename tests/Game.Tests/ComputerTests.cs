/*
 * Tests the computer seat's turn: which tile it lays at difficulties 0 to 2, how it draws when
 * nothing fits with and without keepStealing, and the order seats take turns. ComputerTurn starts
 * a game, passes the human's first turn and checks that play has moved to a computer seat. Most
 * tests then wait 3.5 seconds for that seat to finish and check the chain, the racks and whose
 * turn it is.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ComputerTests : Match
{
	// The human's turn passes, so the computer's begins.
	void ComputerTurn(params string[] settings)
	{
		Start(settings);
		UntilHumanTurn();
		PC.NextPlayer();
		Assert.True(PC.isAI);
	}

	/// <summary>
	/// Tiles in the seat's rack that match either end's pip, read before the computer plays.
	/// </summary>
	Transform[] FittingTiles(int seat) => Rack(seat).Cast<Transform>().Where(t => Fits(t, Pip(1)) || Fits(t, Pip(2))).ToArray();

	[Fact]
	public void AtDifficultyZeroTheComputerLaysAFittingTileAndPasses()
	{
		ComputerTurn("selDifficulty=0");
		Transform[] fitting = FittingTiles(1);
		Run("wait 3.5");
		// The two-seat game must be back at seat 0 after the computer lays.
		Assert.Contains(GameInfo.chainList, g => fitting.Contains(g.transform));
		Assert.Equal(0, PC.currentPlayer);
	}

	[Fact]
	public void AtDifficultyOneTheComputerLaysItsHighestFittingTile()
	{
		ComputerTurn("selDifficulty=1");
		int best = FittingTiles(1).Max(Sum);
		GameObject[] before = GameInfo.chainList.ToArray();
		Run("wait 3.5");
		// Single fails if the computer laid no tile or more than one; the laid tile's Sum must
		// equal the best fitting one.
		Assert.Equal(best, Sum(GameInfo.chainList.Except(before).Single().transform));
	}

	[Fact]
	public void AtDifficultyTwoTheComputerLaysADoubleFirst()
	{
		ComputerTurn("selDifficulty=2", "iRackCount=3");
		// Both ends show 2 and the rack holds the 2–2 tile and a 2–6, so either fits; the double
		// must be chosen.
		Transform twin = Give(1, 2, 2);
		Give(1, 2, 6);
		SetPips(2, 2);
		Run("wait 3.5");
		Assert.True(twin.GetComponent<TileInfo>().isPlaced);
	}

	[Fact]
	public void AtDifficultyTwoTheComputerPlaysTowardsThePipsTheHumanLacks()
	{
		Start("selDifficulty=2", "iRackCount=3");
		UntilHumanTurn();
		Transform hint = Give(1, 3, 5);
		Give(1, 5, 6);
		// Every tile of the human's that fits 3 moves to seat 1, so the human holds no 3.
		foreach (Transform t in Rack(0).Cast<Transform>().Where(t => Fits(t, 3)).ToList())
			t.parent = Rack(1);
		SetPips(3, 3);
		// CheckPips runs while both ends show 3, a pip the human cannot match, before the ends
		// change to 5.
		PC.CheckPips();
		SetPips(5, 5);
		PC.NextPlayer();
		Run("wait 3.5");
		// Laying the 3–5 on a 5 end leaves a 3 showing, which the human cannot match.
		Assert.True(hint.GetComponent<TileInfo>().isPlaced);
	}

	[Fact]
	public void WithNothingThatFitsTheComputerDrawsAndPasses()
	{
		ComputerTurn("iRackCount=3");
		// First throws if no pip from 0 to 6 is missing from seat 1's rack yet present in the bag.
		int missing = Enumerable.Range(0, 7).First(p => !Rack(1).Cast<Transform>().Any(t => Fits(t, p)) && GI.tileBag.Any(g => Fits(g.transform, p)));
		SetPips(missing, missing);
		int held = Rack(1).childCount;
		Run("wait 3.5");
		Assert.Equal(held + 1, Rack(1).childCount);
		Assert.Equal(0, PC.currentPlayer);
	}

	[Fact]
	public void KeepStealingTheComputerDrawsUntilATileFitsThenLaysIt()
	{
		ComputerTurn("iRackCount=3", "keepStealing=true");
		int missing = Enumerable.Range(0, 7).First(p => !Rack(1).Cast<Transform>().Any(t => Fits(t, p)) && GI.tileBag.Any(g => Fits(g.transform, p)));
		SetPips(missing, missing);
		int chain = GameInfo.chainList.Count;
		// Each draw takes time, so this waits up to 30 seconds for the turn to leave seat 1.
		for (int i = 0; i < 30 && PC.currentPlayer == 1; i++)
			Run("wait 1");
		Assert.Equal(chain + 1, GameInfo.chainList.Count);
		Assert.Equal(0, PC.currentPlayer);
	}

	[Fact]
	public void KeepStealingWithTheBagEmptyTheComputerPassesToASeatThatCanPlay()
	{
		ComputerTurn("iRackCount=3", "keepStealing=true");
		// Here the pip must be one the human can match, so passing to seat 0 leaves a playable
		// seat and the game need not end.
		int missing = Enumerable.Range(0, 7).First(p => !Rack(1).Cast<Transform>().Any(t => Fits(t, p)) && Rack(0).Cast<Transform>().Any(t => Fits(t, p)));
		SetPips(missing, missing);
		GI.tileBag.Clear();
		Run("wait 3.5");
		Assert.Equal(0, PC.currentPlayer);
		Assert.False(PC.isAI);
		Assert.False(GI.endGame);
	}

	[Fact]
	public void TurnsGoRoundBothWays()
	{
		Start("iPlayerCount=4");
		PC.currentPlayer = 0;
		// The four seats pass in turn from seat 0; the default order climbs and wraps to 0.
		int[] seen = Enumerable.Range(0, 4).Select(_ => { PC.NextPlayer(); return PC.currentPlayer; }).ToArray();
		Assert.Equal(new[] { 1, 2, 3, 0 }, seen);
		// Start again resets the game, and the clockwise order runs downward instead.
		Start("iPlayerCount=4", "isOrderClockwise=true");
		PC.currentPlayer = 0;
		seen = Enumerable.Range(0, 4).Select(_ => { PC.NextPlayer(); return PC.currentPlayer; }).ToArray();
		Assert.Equal(new[] { 3, 2, 1, 0 }, seen);
	}
}
