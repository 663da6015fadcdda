/*
 * Tests the deal: rack sizes and their limits, the tile count left in the bag, the smaller set
 * type, which double opens, and the guide shown until a key. The default game deals 7 and 7 and
 * leaves 14 in the bag, 28 tiles in all.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DealTests : Match
{
	[Fact]
	public void GameSceneDealsTwoRacksAndTheHighestDoubleOpens()
	{
		Start();
		Assert.Equal(7, Rack(0).childCount);
		Assert.Equal(7, Rack(1).childCount);
		Assert.Equal(14, GI.tileBag.Count);
		TileInfo[] held = Enumerable.Range(0, 2).SelectMany(s => Rack(s).Cast<Transform>()).Select(t => t.GetComponent<TileInfo>()).ToArray();
		// The highest double across both racks, read after the opening tile has been chosen, must
		// equal the opening tile.
		int best = held.Where(t => t.upperValue == t.lowerValue).Max(t => t.upperValue);
		TileInfo first = PC.firstTile.GetComponent<TileInfo>();
		Assert.Equal(best, first.upperValue);
		Assert.Equal(best, first.lowerValue);
		Assert.Equal(first.playerOwner, PC.currentPlayer);
		Assert.Contains("introSound", AudioSource.played);
	}

	[Fact]
	public void FourSeatsAndRackSizeHeldBetweenThreeAndSeven()
	{
		// A rack count of 2 is raised to 3, and 9 is lowered to 7.
		Start("iPlayerCount=4", "iRackCount=2");
		Assert.Equal(4, GI.playersList.Count);
		Assert.All(Enumerable.Range(0, 4), s => Assert.Equal(3, Rack(s).childCount));
		Start("iRackCount=9");
		Assert.Equal(7, Rack(0).childCount);
	}

	[Fact]
	public void SetSixMakesTenTilesOfPipsZeroToThree()
	{
		Start("iSetType=6", "iRackCount=3");
		// Ten tiles less two racks of 3 leaves 4 in the bag, and every tile's lower pip lies from
		// 0 to 3.
		Assert.Equal(4, GI.tileBag.Count);
		Assert.All(GI.tileBag.Concat(Rack(0).Cast<Transform>().Concat(Rack(1).Cast<Transform>()).Select(t => t.gameObject)),
			t => Assert.InRange(t.GetComponent<TileInfo>().lowerValue, 0, 3));
	}

	[Fact]
	public void GuideIsDrawnUntilAKey()
	{
		Start("showInstructions=true");
		Run("wait 0.1");
		Assert.Contains(GUI.drawn, d => d.text == LanguageManager.GetText("GuideTitle"));
		Run("key R", "wait 0.1");
		Assert.DoesNotContain(GUI.drawn, d => d.text == LanguageManager.GetText("GuideTitle"));
	}
}
