using UnityEngine;

/// <summary>
/// The draw pile beside the first rack: clicking it draws a tile for a human who can't play.
/// </summary>
public class AddTile : MonoBehaviour
{
	// True when nothing left in the bag shows either end's pip.
	public static bool isBagEmpty;

	// The flag outlives the scene; a new match starts with a full bag.
	void Start()
	{
		isBagEmpty = false;
	}

	public void Add(int index)
	{
		GameInfo GI = Camera.main.GetComponent<GameInfo>();

		if(GI.tileBag.Count == 0)
			return;

		GI.AddTile(index);
	}

	void OnMouseDown()
	{
		GameInfo GI = Camera.main.GetComponent<GameInfo>();
		PlayerContoller PC = Camera.main.GetComponent<PlayerContoller>();

		if(!GUISettingss.players[PC.currentPlayer] || (GUISettingss.onlinemode && PC.currentPlayer != 0))
			return;
		if(PC.isAI || PC.drawTileWait || PC.firstTile != null || GI.endGame)
			return;

		PC.CheckPips();
		if(!PC.canAdd)
			return;

		if(GI.tileBag.Count == 0)
		{
			if(GUISettingss.onlinemode)
				GI.onlineMngr.SendPass();
			CheckAllPlayersRack();
			return;
		}

		int index = Random.Range(0, GI.tileBag.Count);
		if(GUISettingss.onlinemode)
			GI.onlineMngr.SendDraw(index);
		Add(index);

		if(!GUISettingss.keepStealing)
			PC.NextPlayer();
	}

	public void ChecPipsInBag()
	{
		GameInfo GI = Camera.main.GetComponent<GameInfo>();
		PlayerContoller PC = Camera.main.GetComponent<PlayerContoller>();
		int pip1 = PC.pipPlacer_1.GetComponent<PlacerInfo>().pipData;
		int pip2 = PC.pipPlacer_2.GetComponent<PlacerInfo>().pipData;

		isBagEmpty = true;
		foreach(GameObject tile in GI.tileBag)
		{
			if(Fits(tile.GetComponent<TileInfo>(), pip1, pip2))
				isBagEmpty = false;
		}
	}

	/// <summary>
	/// Play goes on while some rack holds a tile that fits an end; otherwise the game is blocked.
	/// </summary>
	public void CheckAllPlayersRack()
	{
		GameInfo GI = Camera.main.GetComponent<GameInfo>();
		PlayerContoller PC = Camera.main.GetComponent<PlayerContoller>();
		int pip1 = PC.pipPlacer_1.GetComponent<PlacerInfo>().pipData;
		int pip2 = PC.pipPlacer_2.GetComponent<PlacerInfo>().pipData;

		foreach(Transform player in GI.playersList)
		{
			foreach(Transform tile in player.GetChild(0))
			{
				if(Fits(tile.GetComponent<TileInfo>(), pip1, pip2))
				{
					PC.NextPlayer();
					return;
				}
			}
		}

		GI.endGame = true;
		GI.EmptyBagWinner();
	}

	static bool Fits(TileInfo info, int pip1, int pip2)
	{
		return info.upperValue == pip1 || info.lowerValue == pip1 || info.upperValue == pip2 || info.lowerValue == pip2;
	}
}
