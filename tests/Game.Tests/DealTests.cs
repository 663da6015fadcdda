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
		int best = held.Where(t => t.upperValue == t.lowerValue).Max(t => t.upperValue);
		TileInfo first = PC.firstTile.GetComponent<TileInfo>();
		Assert.Equal(best, first.upperValue);
		Assert.Equal(best, first.lowerValue);
		Assert.Equal(first.playerOwner, PC.currentPlayer);
	}
}
