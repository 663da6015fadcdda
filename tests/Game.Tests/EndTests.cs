/*
 * Tests how a match ends. LastTile leaves the human holding only the 5-6 tile, with end 1 showing
 * 5, and moves every other tile to seat 1. Playing that tile should end the game and store seat
 * 1's pip total in the Score0 PlayerPrefs entry. The Yes and No buttons on the end screen then
 * decide whether that score survives. A blocked game and the match after one are checked
 * separately.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EndTests : Match
{
	/// <summary>
	/// Adds upper plus lower over every tile in the seat's rack, using Match.Sum.
	/// </summary>
	int Pips(int seat) => Rack(seat).Cast<Transform>().Sum(Sum);

	// The human's turn holding one tile, which fits.
	Transform LastTile()
	{
		Start("iRackCount=3");
		GI.ResetScore();
		UntilHumanTurn();
		Transform tile = Give(0, 5, 6);
		// ToList snapshots the children first, because reparenting changes the set being
		// enumerated.
		foreach (Transform t in Rack(0).Cast<Transform>().Where(t => t != tile).ToList())
			t.parent = Rack(1);
		// End 1 shows 5, so the 5-6 fits only there; end 2 shows 0.
		SetPips(5, 0);
		return tile;
	}

	[Fact]
	public void EmptyingTheRackWinsScoresTheOthersPipsAndYesKeepsTheScores()
	{
		Transform tile = LastTile();
		int others = Pips(1);
		Drag(tile, OpenAnchor(PC.pipPlacer_1));
		Assert.True(GI.endGame);
		Assert.Equal(others, PlayerPrefs.GetInt("Score0"));
		Assert.Contains(GUI.drawn, d => d.text == "You won this match");
		// The scoreboard line for Player 1 must end with that same pip total.
		Assert.Contains(GUI.drawn, d => d.text.StartsWith("Player 1:") && d.text.EndsWith(" " + others));
		ClickButton("Yes");
		Assert.Equal("Game", Engine.sceneName);
		Assert.False(GI.endGame);
		Assert.Equal(others, PlayerPrefs.GetInt("Score0"));
	}

	[Fact]
	public void LayingTheChainOutAfterTheEndLeavesNothingForSpaceToRestore()
	{
		Transform tile = LastTile();
		Drag(tile, OpenAnchor(PC.pipPlacer_1));
		Run("key R", "wait 0.5", "key Space", "wait 0.2");
		// Three equals the iRackCount given to Start in LastTile.
		Assert.Equal(3, Rack(0).childCount);
	}

	[Fact]
	public void NoClearsTheScoresAndGoesToSettings()
	{
		Transform tile = LastTile();
		Drag(tile, OpenAnchor(PC.pipPlacer_1));
		ClickButton("No");
		Assert.Equal("Settings", Engine.sceneName);
		Assert.Equal(0, PlayerPrefs.GetInt("Score0"));
	}

	[Fact]
	public void ABlockedGameGoesToTheLowestPipTotal()
	{
		Start("iRackCount=3");
		GI.ResetScore();
		UntilHumanTurn();
		// Picks the lowest pip from 0 to 6 that no tile in either rack carries. First throws if
		// every pip is held.
		int none = Enumerable.Range(0, 7).First(p => !Enumerable.Range(0, 2).Any(s => Rack(s).Cast<Transform>().Any(t => Fits(t, p))));
		SetPips(none, none);
		// With both ends on that pip and no bag left, neither seat can play or draw, so the Add
		// Tile click ends the game as blocked.
		GI.tileBag.Clear();
		// On a tie, seat 0 counts as lowest. The winner scores the difference: totals 9 and 14
		// give seat 0 a score of 5.
		int lowest = Pips(0) <= Pips(1) ? 0 : 1;
		int score = Pips(1 - lowest) - Pips(lowest);
		Run($"click {At(PC.transform.Find("Add Tile").position)}", "wait 0.5");
		Assert.True(GI.endGame);
		Assert.Equal(lowest, PC.currentPlayer);
		Assert.Equal(score, PlayerPrefs.GetInt("Score" + lowest));
	}

	[Fact]
	public void TheNextMatchAfterABlockedGameGoesOnPastTheComputersOpeningTile()
	{
		AddTile.isBagEmpty = true; // as the blocked game left it
		Start("iRackCount=3");
		Run("wait 4");
		Assert.Single(GameInfo.chainList);
		Assert.False(GI.endGame);
	}
}
