/*
 * Runs one domino match scene from the object that holds the camera and PlayerContoller. Start
 * builds the tile bag from the chosen material sets and spawns one to four seat racks. It then
 * deals fresh hands, waits for hands sent online, or rebuilds a saved match from the
 * GUISettingss.gameChain string. Update places every rack on screen each frame, replays online
 * hands once both have arrived, and handles the rearrange and restart keys; OnGUI draws the
 * end-of-match panel and the instruction guide. RearrangeChain lays the played chain out from
 * firstTile in both directions and saves it, and SaveChainAndRacks and LoadChainAndRacks share one
 * star-separated field order, so they must change together. Scores are kept in the PlayerPrefs
 * keys Score0 to Score3, and the opening tile's id in FirstTile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameInfo : MonoBehaviour
{

	#region etc
	
	/// <summary>
	/// Start indexes tableSet and logoSet by GUISettingss.tableType and baseSet by tileType, so
	/// each array needs an entry for every value those settings can take.
	/// </summary>
	public Material[] tableSet;
	public Material[] logoSet;
	public Material[] baseSet;
	/// <summary>
	/// set_1 to set_5 are picked by tileType 0 to 4. In the chosen array the index is a pip value,
	/// so its length sets how many values are dealt.
	/// </summary>
	public Material[] set_1;
	public Material[] set_2;
	public Material[] set_3;
	public Material[] set_4;
	public Material[] set_5;
	public bool testRack = true;
	public float x;
    public float y;
    /// <summary>
    /// Multiplies the camera's near clip distance to give the depth at which Update places the
    /// racks every frame.
    /// </summary>
    public float z;

	/// <summary>
	/// Added to the screen fraction used for the seats other than 0 in Update. Start sets it to 0,
	/// so those racks sit at 70% of the height, or at three quarters and one quarter of the width.
	/// </summary>
	private float hideDistance = 1.0f;

	/// <summary>
	/// Delay in seconds before the face-down turn in TempMainPlayerArrange. AddTile sets it to 2
	/// for a human seat offline, and TempMainPlayerArrange clears it after one use.
	/// </summary>
	private  float flipDelay;
	public static int pip_1;
	public static int pip_2;

	/// <summary>
	/// Rack size, clamped to 3..7 in Start. It also sets the centring offset used when hands arrive
	/// online or are restored.
	/// </summary>
	public int numOfTiles;
	#endregion
	
	#region Gameinfo
	
	/// <summary>
	/// Set by CheckPlayersRack. It shows the end panel in OnGUI, lets R rearrange for any seat, and
	/// stops RearrangeChain from saving.
	/// </summary>
	public bool endGame;
	public bool importantChange;
	private bool showGameGuide;
	public int numberOfPlayers;
	public Material[] upperMaterial;
	public Transform gameBoard;
	public Transform boardLogo;
	/// <summary>
	/// The rack that AddTile, TempMainPlayerArrange and CheckPlayersRack act on. Start points it at
	/// seat 0, and Update and LoadChainAndRacks repoint it while arranging.
	/// </summary>
	public Transform mainPlayer;
	public Transform tileBagContainer;
	public Transform chainCenterHelper;
	public Transform addTileTransform;
	/// <summary>
	/// Index is the seat number, filled in Start. Update, ShowScore and EmptyBagWinner rely on this
	/// order.
	/// </summary>
	public List<Transform> playersList;
	public GameObject playerPrefab;
	/// <summary>
	/// The tile prefab needs a Renderer with three material slots, a TileInfo and an AudioSource,
	/// because Start and AddTile use all three.
	/// </summary>
	public GameObject tile;
	public GameObject addTile;
	public GameObject firstTile;
	/// <summary>
	/// Undealt tiles. Online hands and AddTile name tiles by their index in this list, and every
	/// draw removes its entry, so the later indices shift down by one.
	/// </summary>
	public List<GameObject> tileBag;
	/// <summary>
	/// Static, so there is one list for the whole class. Start replaces it on every scene load.
	/// RearrangeChain treats index 0 as the end at pipPlacer_1 and the last index as the end at
	/// pipPlacer_2.
	/// </summary>
	public static List<GameObject> chainList;
	public AudioClip introSound;
	public AudioClip gameOverSound;
	public Light sceneLight;
	
	#endregion
	
	#region GUI
	
	public GUISkin skinRest;
	public GUIStyle TitleText;
	public GUIStyle CustomText;
	public GUIStyle playerGUIStyle;
	public Texture2D[] playerColors;
	public Texture2D gameGuide;
	public Color[] playersTextColor;
	private bool isMobile;
	
	#endregion
	
	/// <summary>
	/// Logical GUI width. When OnGUI scales the GUI, it lays out as if the screen were this many
	/// units wide.
	/// </summary>
	private int widthLimit = 1280;
	private int TempSize;
	public OnlineManager onlineMngr;
	private PlayerContoller PC;
	/// <summary>
	/// Latched by Update from OnlineManager.keepPlaying and polled by ContinueOnlineGame.
	/// </summary>
	private bool keepPlayingReceived;
	/// <summary>
	/// Once Yes is pressed online, OnGUI swaps the Yes and No buttons for a waiting label.
	/// </summary>
	private bool continueYes;
	
	#region GameProperties
	
	
	
	/// <summary>
	/// Order matters: the materials are chosen before the bag is built, the bag before dealing, and
	/// PC is fetched before Start_Co is called at the end.
	/// </summary>
	void Start()
    {		
		continueYes = false;
		keepPlayingReceived = false;
		
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			isMobile = true;
		}
		
		if(GUISettingss.fasterRender)
		{
			sceneLight.shadows = LightShadows.None;
		}
		
		// One-shot flag, cleared right after use so the stored scores are zeroed only once.
		if(GUISettingss.fullNewGame)
		{
			ResetScore();
			GUISettingss.fullNewGame = false;
		}
		
		// An empty saved chain means there is nothing to restore, so a fresh deal is forced. A
		// non-empty one leaves startNewGame as it was and leads to LoadChainAndRacks below.
		if(GUISettingss.gameChain == string.Empty)
		{
			GUISettingss.startNewGame = true;
		}
		
		PC = GetComponent<PlayerContoller>();
		int unusedValues = 3;
		int lowerStart = 0;
		
		// The add tile is built from the same prefab as the playing tiles; its TileInfo is swapped
		// for AddTile further down.
		addTile = tile;	
		
        tileBag = new List<GameObject>();
		
		// A tileType outside 0..4 matches no case and leaves upperMaterial as assigned in the
		// Inspector.
		switch(GUISettingss.tileType)
		{
			
			case 0:
				upperMaterial = set_1;
			break;
			case 1:
				upperMaterial = set_2;
			break;
			case 2:
				upperMaterial = set_3;
			break;
			case 3:
				upperMaterial = set_4;
			break;
			case 4:
				upperMaterial = set_5;
			break;
		}
		
		
		
        gameBoard.GetComponent<Renderer>().material = tableSet[GUISettingss.tableType];
		boardLogo.GetComponent<Renderer>().material = logoSet[GUISettingss.tableType];
			
		// Set type 6 drops the last three pip values from the loop below.
		if(GUISettingss.iSetType == 6)
			unusedValues = 3;
		else
			unusedValues = 0;
		
		hideDistance = 0.0f;
		if(GUISettingss.showInstructions)
			showGameGuide = true;
		
		// Builds every unordered pair once: lowerStart follows upper, so each tile has lower >= upper
		// and no mirrored duplicate. With 7 materials and unusedValues 0 that is 7*8/2 = 28 tiles;
		// with set type 6, unusedValues 3 leaves 4 values and 10 tiles.
		for(int upper = 0; upper < upperMaterial.Length - unusedValues; upper++)
		{
			for(int lower = lowerStart; lower < upperMaterial.Length - unusedValues; lower++)
			{
				// Slot order is base, lower face, upper face. The id joins upper then lower, so
				// upper 2 and lower 5 give "25". LoadChainAndRacks and FirstPlayer match tiles by
				// this id.
				Material[] mats = new Material[] { baseSet[GUISettingss.tileType], upperMaterial[lower], upperMaterial[upper]};
				
				GameObject instantiatedTile = (GameObject)Instantiate(tile, Vector3.zero, Quaternion.identity);
				instantiatedTile.GetComponent<Renderer>().materials = mats;	
				
				instantiatedTile.GetComponent<TileInfo>().upperValue = upper;
				instantiatedTile.GetComponent<TileInfo>().lowerValue = lower;
				instantiatedTile.GetComponent<TileInfo>().id = string.Empty + upper + lower;
				
				instantiatedTile.transform.parent = tileBagContainer;
				// Spreads the bag tiles in a grid under the container, 10 units per upper value
				// and 15 per lower value.
				instantiatedTile.transform.localPosition = new Vector3(upper * 10, 0, lower * 15);
				
				instantiatedTile.name = "Tile";
				instantiatedTile.GetComponent<Renderer>().castShadows = false;
				tileBag.Add(instantiatedTile);
			}
			lowerStart++;
		}
		
		// Clamps to 1..4, the number of seat positions that Update and OnGUI handle.
		numberOfPlayers = GUISettingss.iPlayerCount;
		if(numberOfPlayers == 0) 
			numberOfPlayers = 1;
		else if(numberOfPlayers > 4) 
			numberOfPlayers = 4;
		
		playersList = new List<Transform>();
		for(int iPlayer = 0; iPlayer < numberOfPlayers; iPlayer++)
		{
			GameObject instantiatedPlayer = (GameObject)Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
			GameObject instantiatedAdd = null;
			// Each seat turns -90 degrees more than the last: 0, -90, -180, -270. With two
			// players, seat 1 turns a further -90 to -180, so it faces seat 0 like seat 2 does in
			// a four-player game.
			instantiatedPlayer.transform.eulerAngles = new Vector3(0, iPlayer * -90, 0);
			
			if(numberOfPlayers == 2 && iPlayer == 1)
				instantiatedPlayer.transform.eulerAngles -= new Vector3(0, 90, 0);
			
			instantiatedPlayer.transform.position = transform.position + new Vector3(0, -50, 0);
			
			// Layer 2 is Unity's Ignore Raycast layer. For computer seats (players[i] false),
			// child 1 stops receiving raycasts; seat 0 is never changed.
			if(iPlayer > 0 && !GUISettingss.players[iPlayer])
				instantiatedPlayer.transform.GetChild(1).gameObject.layer = 2;
			
			// With three or four seats, the side seats are shifted 20 units along x, in opposite
			// directions.
			if(numberOfPlayers > 2)
			{
				if(iPlayer == 1)
					instantiatedPlayer.transform.localPosition += new Vector3(20, 0, 0);
				else if(iPlayer == 3)
					instantiatedPlayer.transform.localPosition += new Vector3(-20, 0, 0);
			}
			// Positioned before parenting, so the offsets above are world offsets. Update
			// overwrites the position every frame anyway.
			instantiatedPlayer.transform.parent = transform;
			
			instantiatedPlayer.name = "Player " + (iPlayer + 1);
			
			playersList.Add(instantiatedPlayer.transform);
			// Only seat 0 gets the add tile. It is placed 50 units from seat 0's rack, then
			// parented to this object so it does not follow the rack when Update moves it.
			if(iPlayer == 0)
			{
				mainPlayer = instantiatedPlayer.transform;
				instantiatedAdd = (GameObject)Instantiate(addTile, Vector3.zero, Quaternion.identity);
				instantiatedAdd.name = "Add Tile";
				instantiatedAdd.GetComponent<Renderer>().materials = new Material[] { baseSet[GUISettingss.tileType], upperMaterial[GUISettingss.tileType], upperMaterial[GUISettingss.tileType]};
				instantiatedAdd.GetComponent<Renderer>().castShadows = false;
				instantiatedAdd.transform.parent = instantiatedPlayer.transform.GetChild(0);
				instantiatedAdd.transform.position = instantiatedPlayer.transform.GetChild(0).position + new Vector3(50, 0.5f, 0);
				instantiatedAdd.transform.eulerAngles = new Vector3(0, 90, 180);
				instantiatedAdd.transform.parent = transform;
				addTileTransform = instantiatedAdd.transform;
				// Replaces TileInfo with AddTile, so the add tile is not handled as a playing
				// tile.
				Destroy(instantiatedAdd.GetComponent<TileInfo>());
				instantiatedAdd.AddComponent<AddTile>();
			}
			
			numOfTiles = GUISettingss.iRackCount;
			if(numOfTiles < 3) 
				numOfTiles = 3;
			else if(numOfTiles > 7) 
				numOfTiles = 7;
			
			string iTileIdString = string.Empty;
			
			// Hands are dealt only in a new game, and online only by the side whose turn it is.
			// The other side gets them through Update.
			if(GUISettingss.startNewGame)
			{
			
			if((!GUISettingss.onlinemode) || (GUISettingss.onlinemode && GUISettingss.isMyTurn))
			{
			for(int iTile = 0; iTile < numOfTiles; iTile++)
			{
				// A position in the current bag. Because of the RemoveAt below, the same number
				// can name different tiles on different draws.
				int iRandomTile = Random.Range(0, tileBag.Count);
				
				// Centres the rack. With 7 tiles, delta is 21 and x runs from -21 to 21 in steps
				// of 7.
				float delta = 3.5f * (numOfTiles - 1);
				
				if(iPlayer > 0)
					tileBag[iRandomTile].layer = 8;
				tileBag[iRandomTile].transform.parent = instantiatedPlayer.transform.GetChild(0);
				tileBag[iRandomTile].transform.localPosition = new Vector3(iTile * 7 - delta, 0.5f, 0);
				tileBag[iRandomTile].transform.eulerAngles = instantiatedPlayer.transform.GetChild(0).eulerAngles;
				tileBag[iRandomTile].GetComponent<TileInfo>().playerOwner = iPlayer;	
				// Tiles are turned face down for every seat but 0, and for all seats in
				// pass-and-play.
				if(iPlayer != 0 || GUISettingss.passAndPlay)
					tileBag[iRandomTile].transform.eulerAngles += new Vector3(0, 0, 180);
				
				tileBag.RemoveAt(iRandomTile);
				
				// Joins the drawn bag positions; picks at 3, 10 and 0 give "3-10-0". A receiver
				// must remove tiles in the same order for these positions to name the same tiles.
				if(iTile == 0)
					iTileIdString = "" + iRandomTile;
				else
					iTileIdString = iTileIdString + "-" + iRandomTile;
			}
			// Each hand is sent as soon as it is dealt, seat 0's with prefix "1-" and every other
			// seat's with "0-". Update skips that first field when replaying.
			if(GUISettingss.onlinemode && GUISettingss.isMyTurn)
			{
				if(iPlayer == 0)
				{
					onlineMngr.SendHand("1-" + iTileIdString);
				}
				else
				{
					onlineMngr.SendHand("0-" + iTileIdString);
				}
			}
			}


			
			}
		}
        
		// A new list replaces the static one for this scene, so the Clear after it finds it
		// already empty.
		chainList = new List<GameObject>();
		
		chainList.Clear();
		
		// Online, the side that did not deal does nothing here; Update finishes its start once
		// both hands have arrived.
		if(GUISettingss.onlinemode && !GUISettingss.isMyTurn)
		{
		
		}
		else
		{
			if(!GUISettingss.startNewGame)
		{
			// Restores racks, chain, placers and current player from gameChain before the
			// controller starts.
			LoadChainAndRacks();
			PC.Start_Co();
			
		}
		else
		{
			// Child 0 of this object holds the AudioSource used for the intro and game-over
			// sounds.
			transform.GetChild(0).GetComponent<AudioSource>().clip = introSound;
			transform.GetChild(0).GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
			transform.GetChild(0).GetComponent<AudioSource>().Play();
			
			PC.Start_Co();
			GUISettingss.startNewGame = false;
			importantChange = false;
		}
		}
    }

	void Update()
	{
		// Consumes the shared flag and keeps it locally, so ContinueOnlineGame can see it even
		// after OnlineManager's copy is cleared.
		if(GUISettingss.onlinemode && OnlineManager.keepPlaying)
		{
			keepPlayingReceived = true;
			OnlineManager.keepPlaying = false;
		}
		// Runs once, when both hands are present, because each string is emptied right after it is
		// split.
		if(GUISettingss.onlinemode && OnlineManager.newHand0 != string.Empty && OnlineManager.newHand1 != string.Empty)
		{
			// Splits on '-'. Field 0 is the prefix, so the loop starts at 1.
			string[] newHand1 = OnlineManager.newHand1.Split("-"[0]);
			OnlineManager.newHand1 = string.Empty;
			
			for(int i = 1; i < newHand1.Length; i++)
			{
				
				// This is a bag position, not an id. It picks the right tile only if the hands are
				// replayed in the same order the sender drew them, with the same RemoveAt after
				// each.
				int iRandomTile = int.Parse(newHand1[i]);
				float delta = 3.5f * (numOfTiles - 1);
				
				
				
				// The opponent's tiles go to layer 8 and are turned face down; the local hand
				// below stays face up.
				tileBag[iRandomTile].layer = 8;
				tileBag[iRandomTile].transform.parent = playersList[1].GetChild(0);
				// Because i starts at 1, the tiles sit one slot to the right;
				// TempMainPlayerArrange below re-centres both racks.
				tileBag[iRandomTile].transform.localPosition = new Vector3(i * 7 - delta, 0.5f, 0);
				tileBag[iRandomTile].transform.eulerAngles = playersList[1].GetChild(0).eulerAngles;
				tileBag[iRandomTile].GetComponent<TileInfo>().playerOwner = 1;
				
				tileBag[iRandomTile].transform.eulerAngles += new Vector3(0, 0, 180);
				
				tileBag.RemoveAt(iRandomTile);
			}
			
			string[] newHand0 = OnlineManager.newHand0.Split("-"[0]);
			OnlineManager.newHand0 = string.Empty;
			
			for(int i = 1; i < newHand0.Length; i++)
			{
				
				int iRandomTile = int.Parse(newHand0[i]);
				float delta = 3.5f * (numOfTiles - 1);
				
				tileBag[iRandomTile].transform.parent = playersList[0].GetChild(0);
				tileBag[iRandomTile].transform.localPosition = new Vector3(i * 7 - delta, 0.5f, 0);
				tileBag[iRandomTile].transform.eulerAngles = playersList[0].GetChild(0).eulerAngles;
				tileBag[iRandomTile].GetComponent<TileInfo>().playerOwner = 0;
				
				tileBag.RemoveAt(iRandomTile);
			}
			
			transform.GetChild(0).GetComponent<AudioSource>().clip = introSound;
			transform.GetChild(0).GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
			transform.GetChild(0).GetComponent<AudioSource>().Play();
			
			PC.Start_Co();
			GUISettingss.startNewGame = false;
			importantChange = false;
			
			// mainPlayer is pointed at each rack in turn so TempMainPlayerArrange lays out both,
			// then restored.
			Transform oldMainPlayer = mainPlayer;
			
			mainPlayer = playersList[0];
			TempMainPlayerArrange();
			
			mainPlayer = playersList[1];
			TempMainPlayerArrange();
			
			mainPlayer = oldMainPlayer;
		}
		
		if(Input.GetKeyDown(KeyCode.R) && !GUISettingss.onlinemode)
		{
			// Offline rearranging works on seat 0's turn, on a human seat's turn, or after the
			// end, and never while the AI moves or pass-and-play is waiting.
			if(PC.currentPlayer == 0 || GUISettingss.players[PC.currentPlayer] || endGame)
			{
				if(PC.isAI == false && PC.passAndPlayWait == false)
					RearrangeChain();
			}
		}
		if(Input.GetKeyDown(KeyCode.Space) && !GUISettingss.onlinemode)
		{
			// Reloads the scene without clearing gameChain, unlike the end-panel buttons.
			Application.LoadLevel("Game");
		}
		
		if(Input.anyKeyDown)
			showGameGuide = false;
		// Racks are pinned to fixed screen points each frame: seat 0 at 30% of the height; seat 1
		// opposite at 70% with two players, otherwise right at three quarters of the width; seat 2
		// at 70%; seat 3 left at one quarter. Screen.height / 10 is integer division.
		for(int iPlayer = 0; iPlayer < playersList.Count; iPlayer++)
		{
			if(iPlayer == 0)
				playersList[iPlayer].position = GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width / 2, (Screen.height / 10) * 3, GetComponent<Camera>().nearClipPlane * z));
			
			
			if(iPlayer == 1)
			{
				if(numberOfPlayers == 2)
					playersList[iPlayer].position = GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width / 2, (Screen.height / 10) * (7 + hideDistance), GetComponent<Camera>().nearClipPlane * z));
				else
					playersList[iPlayer].position = GetComponent<Camera>().ScreenToWorldPoint(new Vector3((Screen.width / 4) * (3 + hideDistance), Screen.height / 2, GetComponent<Camera>().nearClipPlane * z));
			}
			
			if(iPlayer == 2)
				playersList[iPlayer].position = GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width / 2, (Screen.height / 10) * (7 + hideDistance),  GetComponent<Camera>().nearClipPlane * z));
			
			if(iPlayer == 3)
				playersList[iPlayer].position = GetComponent<Camera>().ScreenToWorldPoint(new Vector3((Screen.width / 4) * (1 + hideDistance), Screen.height / 2, GetComponent<Camera>().nearClipPlane * z));
		}
	}
	

	void OnGUI()
	{
		int m_Width = Screen.width;
		int m_Height = Screen.height;
		
		// The GUI scales uniformly by screen width over widthLimit. For example, a 640x360 screen
		// gives scale 0.5, m_Width 1280 and m_Height 1280*360/640 = 720.
		if(Screen.width < GUISettingss.widthLimit || isMobile)
        {
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0, new Vector3(0, 1, 0)), new Vector3(((float) Screen.width) / widthLimit, ((float)Screen.width) / widthLimit, 1.0f));
			m_Width = widthLimit;
			m_Height = (widthLimit * Screen.height) / Screen.width;
        }
		
		
		if(endGame)
		{
			string message = string.Empty;
			PlayerContoller playerController = GetComponent<PlayerContoller>();
			// The coloured edge bars sit on the same sides as the racks: bottom and top for two
			// seats; bottom, right, top and left for more.
			if(numberOfPlayers == 2)
			{		
				playerGUIStyle.normal.background = playerColors[0];
				GUI.Box(new Rect(m_Width * 0.5f - 256, m_Height - 7, 512, 8), string.Empty, playerGUIStyle);
				
				playerGUIStyle.normal.background = playerColors[1];
				GUI.Box(new Rect(m_Width * 0.5f - 256, 0, 512, 8), string.Empty, playerGUIStyle);
				
			}
			else
			{
				playerGUIStyle.normal.background = playerColors[0];
				GUI.Box(new Rect(m_Width * 0.5f - 256, m_Height - 7, 512, 8), string.Empty, playerGUIStyle);
				
				playerGUIStyle.normal.background = playerColors[1];
				GUI.Box(new Rect(m_Width - 7, m_Height * 0.5f - 256, 8, 512), string.Empty, playerGUIStyle);
				
				playerGUIStyle.normal.background = playerColors[2];
				GUI.Box(new Rect(m_Width * 0.5f - 256, 0, 512, 8), string.Empty, playerGUIStyle);
				
				playerGUIStyle.normal.background = playerColors[3];
				GUI.Box(new Rect(-1, m_Height * 0.5f - 256, 8, 512), string.Empty, playerGUIStyle);
			}
			
			
			
			GUI.skin = skinRest;
			GUI.BeginGroup(new Rect(m_Width * 0.5f - 300, m_Height * 0.5f - 200, 600, 400));
			GUI.Box(new Rect(0, 0, 600, 400), string.Empty);
			
			// currentPlayer is the winner. If seat 0 won, isMyTurn becomes false for the next
			// online match; otherwise it becomes true.
			if(playerController.currentPlayer == 0)
			{
				message = LanguageManager.GetText("You won this match");
				GUISettingss.isMyTurn = false;
			}
			else
			{
				message = LanguageManager.GetText(GUISettingss.onlinemode || GUISettingss.players[playerController.currentPlayer] ? "Player" : "Computer") + " " + (playerController.currentPlayer + 1) + " " + LanguageManager.GetText("won this match");
				GUISettingss.isMyTurn = true;
			}
			
			GUI.Label(new Rect(100, 10, 400, 60), message, TitleText);
			
			GUI.Label(new Rect(100, 50, 400, 60),LanguageManager.GetText("Accumulated Scores"), CustomText);
			// Totals come from PlayerPrefs as written by ShowScore. The label colour is changed
			// per row and reset to white after the loop.
			for(int i = 0; i < numberOfPlayers; i++)
			{
				CustomText.normal.textColor = playersTextColor[i];
				// Online, every seat is labelled as a player; offline, seats with players[i] false
				// are labelled as computers.
				if(i == 0 || GUISettingss.onlinemode || GUISettingss.players[i])
					GUI.Label(new Rect(100, 90 + (40 * i), 400, 60), LanguageManager.GetText("Player") + " " + (i + 1) + ":                " + PlayerPrefs.GetInt("Score" + i), CustomText);
				else
					GUI.Label(new Rect(100, 90 + (40 * i), 400, 60), LanguageManager.GetText("Computer") + " " + (i + 1) + ":         " + PlayerPrefs.GetInt("Score" + i), CustomText);
			}
			
			CustomText.normal.textColor = Color.white;
			
			if(!continueYes)
			{
				GUI.Label(new Rect(100, 260, 400, 60), LanguageManager.GetText("WantToContinue"), CustomText);
			
				// Offline, Yes clears the save so the reloaded scene deals fresh. Online, the
				// reload waits in ContinueOnlineGame.
				if(GUI.Button(new Rect(160, 300, 120, 60), LanguageManager.GetText("Yes")))
				{
					if(GUISettingss.onlinemode)
					{
						continueYes = true;
						StartCoroutine(ContinueOnlineGame());
					}
					else
					{
						GUISettingss.gameChain = string.Empty;
						Application.LoadLevel ("Game");
					}
				}
			
				// No zeroes the stored totals and clears the save before leaving.
				if(GUI.Button(new Rect(320, 300, 120, 60), LanguageManager.GetText("No")))
				{
					
					ResetScore();
					
					GUISettingss.gameChain = string.Empty;
					
					if(GUISettingss.onlinemode)
					{
						StartCoroutine(EndOnlineGame());
					}
					else
					{Application.LoadLevel ("Settings");}
				}
			}
			else
			{
				GUI.Label(new Rect(100, 260, 400, 60), LanguageManager.GetText("WaitingConfirmation"), CustomText);
			}
			
			GUI.EndGroup();
		}
		
		if(showGameGuide)
		{
			GUI.skin = skinRest;
			
			// This is the skin's own label style, not a copy, so the alignment and size changes
			// persist; the size is set back to 16 at the end.
			GUIStyle textStyle = GUI.skin.label;

			GUI.Label(new Rect(m_Width / 2 - 256, m_Height / 2 - 256, 512, 512), gameGuide);
			
			textStyle.alignment = TextAnchor.UpperCenter;
			textStyle.fontSize = 32;
			GUI.Label(new Rect(m_Width / 2 - 200, m_Height / 2 - 200, 400, 100), LanguageManager.GetText("GuideTitle"), textStyle);
			
			textStyle.alignment = TextAnchor.UpperLeft;
			textStyle.fontSize = 24;
			
			if(isMobile)
			{
				GUI.Label(new Rect(m_Width / 2 - 170, m_Height / 2 - 95, 380, 100), LanguageManager.GetText("GuideMoveMob"), textStyle);
				GUI.Label(new Rect(m_Width / 2 - 170, m_Height / 2 , 380, 100), LanguageManager.GetText("GuideDrawMob"), textStyle);
			}
			else
			{
				GUI.Label(new Rect(m_Width / 2 - 170, m_Height / 2 - 95, 380, 100), LanguageManager.GetText("GuideMove"), textStyle);
				GUI.Label(new Rect(m_Width / 2 - 170, m_Height / 2 , 380, 100), LanguageManager.GetText("GuideDraw"), textStyle);
			}
			GUI.Label(new Rect(m_Width / 2 - 170, m_Height / 2 + 95, 380, 100), LanguageManager.GetText("GuideMore"), textStyle);
			
			textStyle.fontSize = 16;
		}
	}

	/// <summary>
	/// Raises the disconnect flag and waits one second before loading the Settings scene.
	/// </summary>
	IEnumerator EndOnlineGame()
	{
		GUINavegation.disconnect = true;
		yield return new WaitForSeconds(1);
	
		Application.LoadLevel ("Settings");
	}

	/// <summary>
	/// Tells the peer this side wants to continue, then loads Game once keepPlayingReceived is
	/// true. If the flag was already set and it is this side's turn, it waits 3 seconds first;
	/// otherwise it polls once a second until Update latches the flag.
	/// </summary>
	IEnumerator ContinueOnlineGame()
	{
		onlineMngr.SendContinuePlaying();
	
		if(keepPlayingReceived)
		{
			if(GUISettingss.isMyTurn)
			{
				yield return new WaitForSeconds(3);
		
				GUISettingss.gameChain = string.Empty;
				Application.LoadLevel ("Game");
			}
			else
			{
				GUISettingss.gameChain = string.Empty;
				Application.LoadLevel ("Game");
			}
		}
		else
		{		
			while(!keepPlayingReceived)
			{
				yield return new WaitForSeconds(1);
			}
		
			GUISettingss.gameChain = string.Empty;
			Application.LoadLevel ("Game");
		}
	}
	
	public void ResetScore()
	{
		// Zeroes Score0 to Score3, one key per possible seat.
		for(int i = 0; i < 4; i++)
		{
			PlayerPrefs.SetInt("Score" + i, 0);
		}
	}
	
	/// <summary>
	/// Picks the opening tile from every rack on a "Player"-tagged object. Any double beats every
	/// non-double; among the chosen group the highest pip sum wins, and a tie goes to the tile seen
	/// later because of &gt;=. Doubles 2-2 and 5-5 give 5-5. At least one rack tile must exist. The
	/// chosen id is stored as FirstTile for LoadChainAndRacks.
	/// </summary>
	public GameObject FirstPlayer()
	{
		int upper = 0;
		int lower = 0;
		int high = 0;
		GameObject[] player = GameObject.FindGameObjectsWithTag("Player");
		List<GameObject> doubleTiles = new List<GameObject>();
		List<GameObject> singleTiles = new List<GameObject>();
		for(int i = 0; i < player.Length; i++)
		{
			foreach(Transform tilePieces in player[i].transform.GetChild(0))
			{
				upper = tilePieces.GetComponent<TileInfo>().upperValue;
				lower = tilePieces.GetComponent<TileInfo>().lowerValue;
				
				if(upper == lower)
				{
					doubleTiles.Add(tilePieces.gameObject);
				}
				else
				{
					singleTiles.Add(tilePieces.gameObject);
				}
			}
		}
		
		if(doubleTiles.Count > 0)
		{
			GameObject firstTileC = null;
			for(int i = 0; i < doubleTiles.Count; i++)
			{
				upper = doubleTiles[i].GetComponent<TileInfo>().upperValue;
				lower = doubleTiles[i].GetComponent<TileInfo>().lowerValue;

				// high starts at 0, so >= also accepts a 0-0 double when it is the only one.
				if(upper + lower >= high)
				{
					high = upper + lower;
					firstTileC = doubleTiles[i];
				}
			}
			
			PlayerPrefs.SetString("FirstTile", firstTileC.GetComponent<TileInfo>().id);
			
			return firstTileC;
		}
		else
		{
			GameObject firstTileC = null;
			
			for(int i = 0; i < singleTiles.Count; i++)
			{
				upper = singleTiles[i].GetComponent<TileInfo>().upperValue;
				lower = singleTiles[i].GetComponent<TileInfo>().lowerValue;
				
				if(upper + lower >= high)
				{
					high = upper + lower;
					firstTileC = singleTiles[i];
				}
			}
			PlayerPrefs.SetString("FirstTile", firstTileC.GetComponent<TileInfo>().id);
			return firstTileC;
		}
	}
	
	/// <summary>
	/// Rebuilds every chain tile's pose from scratch: firstTile is placed at the origin, the tiles
	/// after it are laid out with pipPlacer_2 as the cursor and the tiles before it with
	/// pipPlacer_1, and the whole layout is then moved onto the board. Needs a non-empty chainList
	/// and placers with children named Up, Main, RightSide, RightUp, LeftSide and LeftUp.
	/// </summary>
	public void RearrangeChain()
	{
		bool doubleAlign = false;
		int rightClimb = 0;
		int leftClimb = 0;
		int firstIndex = 0;
		
		// change is the chain index of the next turn. With firstIndex 2 and a set type other than
		// 6, it starts at 6.
		int change = 4;
		string side = "LeftUp";
		
		if(GUISettingss.iSetType == 6)
			change = 3;
		// If firstTile is not in the list, firstIndex stays 0 and the layout starts from the
		// list's head.
		for(int a = 0; a < chainList.Count; a++)
		{
			if(chainList[a] == firstTile)
			{
				firstIndex = a;
				change += a;
			}
		}
		
		TileInfo tileData = chainList[firstIndex].GetComponent<TileInfo>();
		PlacerInfo pipData = GetComponent<PlayerContoller>().pipPlacer_1.GetComponent<PlacerInfo>();
			
		tileData.transform.position = new Vector3(0, 1, 0);
		tileData.transform.eulerAngles = new Vector3(0, 0, 0);
		pipData.transform.position = new Vector3(0, 1, 0);
		pipData.transform.eulerAngles = new Vector3(0, 0, 0);
		
		GetComponent<PlayerContoller>().pipPlacer_2.position = new Vector3(0, 1, 0);
		GetComponent<PlayerContoller>().pipPlacer_2.eulerAngles = new Vector3(0, 180, 0);
		
		// Each placer holds the open pip at its end: pipPlacer_1 the upper value and pipPlacer_2
		// the lower value.
		pipData.pipData = tileData.upperValue;
		GetComponent<PlayerContoller>().pipPlacer_2.GetComponent<PlacerInfo>().pipData = tileData.lowerValue;
		
		// A double lies crosswise, so both placers step 2.5 units outward along their own forward
		// directions, which point opposite ways.
		if(tileData.upperValue == tileData.lowerValue)
		{
			tileData.transform.eulerAngles = new Vector3(0, 90, 0);
			
			pipData.transform.position += pipData.transform.forward * 2.5f;
			GetComponent<PlayerContoller>().pipPlacer_2.position += GetComponent<PlayerContoller>().pipPlacer_2.forward * 2.5f;
			
			GetComponent<PlayerContoller>().pipPlacer_2.GetComponent<PlacerInfo>().pipData = tileData.lowerValue;
			pipData.pipData = tileData.upperValue;
		}
		
		pipData = GetComponent<PlayerContoller>().pipPlacer_2.GetComponent<PlacerInfo>();
		
		// pipData now moves along with each tile placed and records the pip left open at this end.
		for(int i = firstIndex + 1; i < chainList.Count; i++)
		{
			tileData = chainList[i].GetComponent<TileInfo>();
			
			if(!doubleAlign)
			{
				// A double is turned 90 degrees and pulled back 2.5 units from the Up anchor so
				// that it straddles the line; the cursor moves to Up.
				if(tileData.upperValue == tileData.lowerValue)
				{
					tileData.transform.position = pipData.transform.Find("Up").position;
					tileData.transform.eulerAngles = pipData.transform.Find("Up").eulerAngles;
					tileData.transform.position -= pipData.transform.Find("Up").forward * 2.5f;
					tileData.transform.eulerAngles += new Vector3(0, 90, 0);
					
					pipData.transform.position = pipData.transform.Find("Up").position;
					pipData.pipData = tileData.upperValue;
				}
				else if(tileData.upperValue == pipData.pipData)
				{
					// A tile that follows a double uses the Main anchor, and any other tile uses
					// Up.
					if(chainList[i - 1].GetComponent<TileInfo>().upperValue == chainList[i - 1].GetComponent<TileInfo>().lowerValue)
					{
						tileData.transform.position = pipData.transform.Find("Main").position;
						tileData.transform.eulerAngles = pipData.transform.Find("Main").eulerAngles - new Vector3(0, 180, 0);
						pipData.transform.position = pipData.transform.Find("Main").position;
					}
					else
					{
						tileData.transform.position = pipData.transform.Find("Up").position;
						tileData.transform.eulerAngles = pipData.transform.Find("Up").eulerAngles - new Vector3(0, 180, 0);
						pipData.transform.position = pipData.transform.Find("Up").position;
					}
					
					// A tile whose upper value matches the open pip is turned 180 degrees, and its
					// lower value becomes the new open pip. Otherwise it keeps its angle and its
					// upper value stays open.
					pipData.pipData = tileData.lowerValue;
				}
				else
				{
					if(chainList[i - 1].GetComponent<TileInfo>().upperValue == chainList[i - 1].GetComponent<TileInfo>().lowerValue)
					{
						tileData.transform.position = pipData.transform.Find("Main").position;
						tileData.transform.eulerAngles = pipData.transform.Find("Main").eulerAngles;
						pipData.transform.position = pipData.transform.Find("Main").position;
					}
					else
					{
						tileData.transform.position = pipData.transform.Find("Up").position;
						tileData.transform.eulerAngles = pipData.transform.Find("Up").eulerAngles;
						pipData.transform.position = pipData.transform.Find("Up").position;
					}
					
					pipData.pipData = tileData.upperValue;
				}
			}
			else
			{
				// The first tile after a turn goes to the side anchor, and the cursor takes that
				// anchor's rotation, so the anchors that follow point along the new direction.
				if(tileData.upperValue == pipData.pipData)
				{
					tileData.transform.position = pipData.transform.Find(side).position;
					tileData.transform.eulerAngles = pipData.transform.Find(side).eulerAngles + new Vector3(0, 180, 0);
					pipData.transform.position = pipData.transform.Find(side).position;
					pipData.transform.eulerAngles = pipData.transform.Find(side).eulerAngles;
					pipData.pipData = tileData.lowerValue;
				}
				else
				{
					tileData.transform.position = pipData.transform.Find(side).position;
					tileData.transform.eulerAngles = pipData.transform.Find(side).eulerAngles;
					pipData.transform.position = pipData.transform.Find(side).position;
					pipData.transform.eulerAngles = pipData.transform.Find(side).eulerAngles;
					pipData.pipData = tileData.upperValue;
				}
				
				doubleAlign = false;
			}

			// At index change, the line turns only if neither this tile nor the next is a double;
			// otherwise the turn is put off by one tile.
			if(i < chainList.Count - 1 && i == change)
			{
				if(chainList[i + 1].GetComponent<TileInfo>().upperValue != chainList[i + 1].GetComponent<TileInfo>().lowerValue && tileData.upperValue != tileData.lowerValue)
				{
					// Turns cycle RightSide, RightUp, LeftSide, LeftUp. Continuing the example:
					// RightSide at 6 sets change 7, RightUp at 7 sets 17, LeftSide at 17 sets 18,
					// LeftUp at 18 sets 28. Set type 6 uses 8 in place of 10.
					if(rightClimb <= 1)
					{
						if(rightClimb == 0)
						{
							side = "RightSide";
							change++;
						}
						else
						{
							side = "RightUp";
							if(GUISettingss.iSetType == 6)
								change += 8;
							else
								change += 10;
						}
						
						rightClimb++;
					}
					else if(leftClimb <= 1)
					{
						if(leftClimb == 0)
						{
							side = "LeftSide";
							change++;
						}
						else
						{
							side = "LeftUp";
							if(GUISettingss.iSetType == 6)
								change += 8;
							else
								change += 10;
						}
						
						leftClimb++;
						
						// After the fourth turn both counters reset, so the pattern repeats.
						if(leftClimb == 2)
						{
							leftClimb = 0;
							rightClimb = 0;
						}
					}
					doubleAlign = true;
				}
				else
				{
					change++;
				}		
			}
		}
		
		//LEFT SIDE PLACER
		
		
		pipData = GetComponent<PlayerContoller>().pipPlacer_1.GetComponent<PlacerInfo>();
		
		rightClimb = 0;
		leftClimb = 0;
		
		// The walk toward index 0 mirrors the one above, with change counting down from firstIndex
		// minus 4 (minus 3 for set type 6) and its first turn starting from RightUp.
		if(GUISettingss.iSetType == 6)
			change = firstIndex - 3;
		else 
			change = firstIndex - 4;
		side = "RightUp";
		doubleAlign = false;
		
		for(int i = firstIndex - 1; i >= 0; i--)
		{
			tileData = chainList[i].GetComponent<TileInfo>();
			
			
			if(!doubleAlign)
			{
				if(tileData.upperValue == tileData.lowerValue)
				{
					tileData.transform.position = pipData.transform.Find("Up").position;
					tileData.transform.eulerAngles = pipData.transform.Find("Up").eulerAngles;
					tileData.transform.position -= pipData.transform.Find("Up").forward * 2.5f;
					tileData.transform.eulerAngles += new Vector3(0, 90, 0);
					
					pipData.transform.position = pipData.transform.Find("Up").position;
					pipData.pipData = tileData.upperValue;
				}
				else if(tileData.upperValue == pipData.pipData)
				{
					// The tile it joins is at i + 1 here, because this walk runs toward the head.
					if(chainList[i + 1].GetComponent<TileInfo>().upperValue == chainList[i + 1].GetComponent<TileInfo>().lowerValue)
					{
						tileData.transform.position = pipData.transform.Find("Main").position;
						tileData.transform.eulerAngles = pipData.transform.Find("Main").eulerAngles - new Vector3(0, 180, 0);
						pipData.transform.position = pipData.transform.Find("Main").position;
					}
					else
					{
						tileData.transform.position = pipData.transform.Find("Up").position;
						tileData.transform.eulerAngles = pipData.transform.Find("Up").eulerAngles - new Vector3(0, 180, 0);
						pipData.transform.position = pipData.transform.Find("Up").position;
					}
					
					pipData.pipData = tileData.lowerValue;
				}
				else
				{
					if(chainList[i + 1].GetComponent<TileInfo>().upperValue == chainList[i + 1].GetComponent<TileInfo>().lowerValue)
					{
						tileData.transform.position = pipData.transform.Find("Main").position;
						tileData.transform.eulerAngles = pipData.transform.Find("Main").eulerAngles;
						pipData.transform.position = pipData.transform.Find("Main").position;
					}
					else
					{
						tileData.transform.position = pipData.transform.Find("Up").position;
						tileData.transform.eulerAngles = pipData.transform.Find("Up").eulerAngles;
						pipData.transform.position = pipData.transform.Find("Up").position;
					}
					
					pipData.pipData = tileData.upperValue;
				}
			}
			else
			{
				if(tileData.upperValue == pipData.pipData)
				{
					tileData.transform.position = pipData.transform.Find(side).position;
					tileData.transform.eulerAngles = pipData.transform.Find(side).eulerAngles + new Vector3(0, 180, 0);
					pipData.transform.position = pipData.transform.Find(side).position;
					pipData.transform.eulerAngles = pipData.transform.Find(side).eulerAngles;
					pipData.pipData = tileData.lowerValue;
				}
				else
				{
					tileData.transform.position = pipData.transform.Find(side).position;
					tileData.transform.eulerAngles = pipData.transform.Find(side).eulerAngles;
					pipData.transform.position = pipData.transform.Find(side).position;
					pipData.transform.eulerAngles = pipData.transform.Find(side).eulerAngles;
					pipData.pipData = tileData.upperValue;
				}
				
				doubleAlign = false;
			}
			
			if(i > 0 && i == change)
			{
				// Here the next tile in the walk is at i - 1.
				if(chainList[i - 1].GetComponent<TileInfo>().upperValue != chainList[i - 1].GetComponent<TileInfo>().lowerValue && tileData.upperValue != tileData.lowerValue)
				{
					if(rightClimb <= 1)
					{
						if(rightClimb == 0)
						{
							side = "RightSide";
							change = change - 1;
						}
						else
						{
							side = "RightUp";
							if(GUISettingss.iSetType == 6)
								change = change - 8;
							else
								change = change - 10;
						}
						
						rightClimb++;
					}
					else if(leftClimb <= 1)
					{
						if(leftClimb == 0)
						{
							side = "LeftSide";
							change = change - 1;
						}
						else
						{
							side = "LeftUp";
							if(GUISettingss.iSetType == 6)
								change = change - 8;
							else
								change = change - 10;
						}
						
						leftClimb++;
						
						if(leftClimb == 2)
						{
							leftClimb = 0;
							rightClimb = 0;
						}
					}
					doubleAlign = true;
				}
				else
				{
					change = change - 1;
				}		
			}
		}
		
		//CHECK PIP PLACERS
		
		if(chainList[0].GetComponent<TileInfo>().upperValue == chainList[0].GetComponent<TileInfo>().lowerValue)
		{
			GetComponent<PlayerContoller>().PlacerEnabler(GetComponent<PlayerContoller>().pipPlacer_1, true);
		}
		else
			GetComponent<PlayerContoller>().PlacerEnabler(GetComponent<PlayerContoller>().pipPlacer_1, false);
		
		// Each placer's flag is true exactly when the tile at its end of chainList is a double.
		if(chainList[chainList.Count - 1].GetComponent<TileInfo>().upperValue == chainList[chainList.Count - 1].GetComponent<TileInfo>().lowerValue)
		{
			GetComponent<PlayerContoller>().PlacerEnabler(GetComponent<PlayerContoller>().pipPlacer_2, true);
		}
		else
			GetComponent<PlayerContoller>().PlacerEnabler(GetComponent<PlayerContoller>().pipPlacer_2, false);
		
		// The helper is moved to the first tile and the tiles and placers are parented to it.
		// Moving it to the board and turning it carries the layout along, so the first tile ends
		// at the board's position.
		chainCenterHelper.position = firstTile.transform.position;
		
		foreach(GameObject tileElement in chainList)
		{
			tileElement.transform.parent = chainCenterHelper;
		}
		
		GetComponent<PlayerContoller>().pipPlacer_1.parent = chainCenterHelper;
		GetComponent<PlayerContoller>().pipPlacer_2.parent = chainCenterHelper;
		
		chainCenterHelper.position = GetComponent<PlayerContoller>().board.position;
		// The 270 degrees are added to the helper's current angle, so the layout turns by 270
		// degrees whatever angle the helper held before.
		chainCenterHelper.eulerAngles += new Vector3(0, 270, 0);
		
		foreach(GameObject tileElement in chainList)
		{
			tileElement.transform.parent = GetComponent<PlayerContoller>().board;
		}
		
		GetComponent<PlayerContoller>().pipPlacer_1.parent = GetComponent<PlayerContoller>().board;
		GetComponent<PlayerContoller>().pipPlacer_2.parent = GetComponent<PlayerContoller>().board;
		
		// The end tiles are passed to the placers whose ends they sit on.
		GetComponent<PlayerContoller>().pipPlacer_1.GetComponent<PlacerInfo>().ResetAdjacentTiles(chainList[0]);
		GetComponent<PlayerContoller>().pipPlacer_2.GetComponent<PlacerInfo>().ResetAdjacentTiles(chainList[chainList.Count - 1]);
		
		StartCoroutine(GetComponent<PlayerContoller>().pipPlacer_1.GetComponent<PlacerInfo>().CheckAdjacentTiles());
		
		// Every relayout in a match is saved, so a restore gets the rearranged positions; after the
		// end the save stays cleared, so the next scene starts a new game.
		if(!endGame)
			SaveChainAndRacks();
		
		
		
	}
	
	#endregion
	#region Scripting
	

 	
	 /// <summary>
	 /// Moves the tile at this bag position onto mainPlayer's rack at the add tile's spot, plays
	 /// its slide sound and re-centres the rack. drawTileWait stays true until the TileWait
	 /// callbacks from that tween fire.
	 /// </summary>
	 public void AddTile(int randTileFromBag)
	{
		PlayerContoller PC = GetComponent<PlayerContoller>();
		
		PC.drawTileWait = true;
		
		// Tiles drawn by any seat but 0 go to layer 8, as in the deal.
		if(PC.currentPlayer != 0)
			tileBag[randTileFromBag].layer = 8;
		
		tileBag[randTileFromBag].transform.parent = mainPlayer.transform.GetChild(0);
	
		tileBag[randTileFromBag].transform.position = addTileTransform.position - new Vector3(0, 0.5f, 0);
		tileBag[randTileFromBag].GetComponent<AudioSource>().clip = tileBag[randTileFromBag].GetComponent<TileInfo>().slideAudio;
		tileBag[randTileFromBag].GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
		// The pitch varies randomly between 0.9 and 1.2 on each draw.
		tileBag[randTileFromBag].GetComponent<AudioSource>().pitch = Random.Range(0.9f, 1.2f);
		tileBag[randTileFromBag].GetComponent<AudioSource>().Play();
		
		tileBag[randTileFromBag].GetComponent<TileInfo>().playerOwner = PC.currentPlayer;
		
		// The bag position is removed after use, so positions held by callers are shifted for
		// later draws.
		tileBag.RemoveAt(randTileFromBag);
		
		// When a human seat draws offline, the rack is flipped, and flipDelay holds the tile turn
		// in TempMainPlayerArrange back by 2 seconds.
		if(GUISettingss.players[PC.currentPlayer] && !GUISettingss.onlinemode)
		{
			PC.flipTiles = false;
			GUINavegation.showNavigation = true;
			PC.FlipCurrentPlayerTiles();
			flipDelay = 2.0f;
		}
       
	   TempMainPlayerArrange();
	}
	
	/// <summary>
	/// Tweens every tile of mainPlayer's rack to evenly spaced slots over 0.2 seconds and decides
	/// whether each tile is turned face down. With 4 tiles, delta is 10.5, giving x = -10.5, -3.5,
	/// 3.5 and 10.5. An empty rack is left alone.
	/// </summary>
	public void TempMainPlayerArrange()
	{
		float delta = 3.5f * (mainPlayer.GetChild(0).childCount - 1);
		PlayerContoller playerController = GetComponent<PlayerContoller>();
		if(mainPlayer.GetChild(0).childCount > 0)
		{
			for(int tile = 0; tile < mainPlayer.GetChild(0).childCount; tile++)
			{
				// Each tween calls TileWait on this object when it completes, which clears
				// drawTileWait.
				iTween.MoveTo(mainPlayer.GetChild(0).GetChild(tile).gameObject, iTween.Hash("position", new Vector3(tile * 7 - delta, 0.5f, 0), "islocal", true, "time", 0.2f, "oncomplete", "TileWait", "oncompleteparams", true, "oncompletetarget", gameObject));
				mainPlayer.GetChild(0).GetChild(tile).eulerAngles = mainPlayer.GetChild(0).eulerAngles;
				
				// Only racks other than Player 1 are turned, or every rack in pass-and-play. In
				// pass-and-play, a human turn tweens the tiles face down after flipDelay, unless
				// stealing continues and canAdd is set, in which case the rack is flipped through
				// the controller.
				if(mainPlayer.name != "Player 1" || GUISettingss.passAndPlay)
				{
					if(GUISettingss.passAndPlay && GUISettingss.players[playerController.currentPlayer])
					{
						if(!GUISettingss.keepStealing || (GUISettingss.keepStealing && !playerController.canAdd))
						{
							iTween.RotateTo(mainPlayer.GetChild(0).GetChild(tile).gameObject, iTween.Hash("z", 180, "islocal", true, "delay", flipDelay, "time", 0.2f));
						}
						else if(GUISettingss.keepStealing && playerController.canAdd)
						{
							// && binds before ||, so this means seat 1 of two or seat 2 of four,
							// the seat opposite seat 0.
							if(numberOfPlayers == 2 && playerController.currentPlayer == 1 || numberOfPlayers == 4 && playerController.currentPlayer == 2)
							{
								GUINavegation.showNavigation = false;
							}
							
							playerController.flipTiles = false;
							playerController.FlipCurrentPlayerTiles();
						}
					}
					else
						mainPlayer.GetChild(0).GetChild(tile).eulerAngles += new Vector3(0, 0, 180);
				}
			}
			
			// The delay is used once, then cleared.
			flipDelay = 0;
			
			// flipTiles ends false only when keepStealing is on, the current seat is human and
			// canAdd is set.
			if(!GUISettingss.keepStealing || !GUISettingss.players[playerController.currentPlayer])
			{
				playerController.flipTiles = true;
			}
			else if(playerController.canAdd)
			{
				playerController.flipTiles = false;
			}
			else
			{
				playerController.flipTiles = true;
			}
		}
	}
	
	public void TileWait(bool noUse)
	{
		GetComponent<PlayerContoller>().drawTileWait = false;
	}
	
	/// <summary>
	/// Ends the match when mainPlayer's rack is empty. ShowScore credits
	/// PlayerContoller.currentPlayer as the winner.
	/// </summary>
	public void CheckPlayersRack()
	{
		if(mainPlayer.GetChild(0).childCount == 0)
		{
			endGame = true;
			ShowScore();
		}
	}
	
	/// <summary>
	/// The winner is currentPlayer. It gains the pips of every other rack and loses its own
	/// leftover pips, e.g. opponents holding 12 and 5 with 3 left gives 12 + 5 - 3 = 14, added to
	/// the stored total. Rack index i is the seat, taken from playersList, since
	/// FindGameObjectsWithTag promises no order.
	/// </summary>
	private void ShowScore()
	{
		// The loop runs over the tagged objects but reads playersList[i], so the tagged count must
		// not exceed playersList.Count.
		GameObject[] player = GameObject.FindGameObjectsWithTag("Player");
		int count = 0;
		for(int i = 0; i < player.Length; i++)
		{
			foreach(Transform tilePieces in playersList[i].GetChild(0))
			{
				// Every rack tile is turned face up for the final display.
				iTween.RotateTo(tilePieces.gameObject, iTween.Hash("z", 0, "islocal", true, "time", 0.2f));
				
				if(i != GetComponent<PlayerContoller>().currentPlayer)
					count += tilePieces.GetComponent<TileInfo>().upperValue + tilePieces.GetComponent<TileInfo>().lowerValue;
				
				if(i == GetComponent<PlayerContoller>().currentPlayer)
					count -= tilePieces.GetComponent<TileInfo>().upperValue + tilePieces.GetComponent<TileInfo>().lowerValue;
			}
		}
		
		count = count + PlayerPrefs.GetInt("Score" + GetComponent<PlayerContoller>().currentPlayer);
		PlayerPrefs.SetInt("Score" + GetComponent<PlayerContoller>().currentPlayer, count);
		
		// The save is cleared so that the next scene starts a new deal.
		GUISettingss.gameChain = string.Empty;
		
		GetComponent<PlayerContoller>().isAI = false;
		GetComponent<PlayerContoller>().passAndPlayWait = false;
		GetComponent<PlayerContoller>().drawTileWait = false;
		
		GUINavegation.showNavigation = true;
		
		transform.GetChild(0).GetComponent<AudioSource>().clip = gameOverSound;
		transform.GetChild(0).GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
		transform.GetChild(0).GetComponent<AudioSource>().Play();
	}
	
	/// <summary>
	/// Makes the seat with the lowest rack pip sum the winner and scores it through ShowScore. Ties
	/// go to the lower seat because of the strict &lt;; sums of 12, 7 and 7 pick seat 1.
	/// </summary>
	public void EmptyBagWinner()
	{
		int leastTileValue = 10000;
		int tileValue = 0;
		GameObject[] player = GameObject.FindGameObjectsWithTag("Player");
		for(int i = 0; i < player.Length; i++)
		{
			foreach(Transform tilePieces in playersList[i].GetChild(0))
			{
				tileValue += tilePieces.GetComponent<TileInfo>().upperValue + tilePieces.GetComponent<TileInfo>().lowerValue;
			}
			
			if(tileValue < leastTileValue)
			{
				leastTileValue = tileValue;
				GetComponent<PlayerContoller>().currentPlayer = i;
			}
			
			tileValue = 0;
		}
		
		ShowScore();
	}
	
	public static void ShowChain()
	{
		int c= 0;
		foreach(GameObject g in chainList)
		{
			c++;
		}
	}
	
	/// <summary>
	/// Writes racks, chain and placers to gameChain with '*' after each field: for each seat, a
	/// count followed by the tile ids; then the chain count and, per tile, its id, position x, y, z
	/// and angles x, y, z; then each placer's position, angles and open pip; then currentPlayer
	/// without a trailing '*'. Two seats holding 13,45 and 66 start "2*13*45*1*66*".
	/// </summary>
	public void SaveChainAndRacks()
	{
		PlayerContoller playerController = GetComponent<PlayerContoller>();
		
		GUISettingss.gameChain = string.Empty;
		
		// With an empty chain the string stays empty, so Start treats the next load as a new game.
		if(chainList.Count != 0)
		{
			// Uses the raw iPlayerCount and finds racks by the names given in Start.
			// LoadChainAndRacks reads the same count, so the two stay aligned.
			for(int p = 0; p < GUISettingss.iPlayerCount; p++)
			{
				GUISettingss.gameChain += (transform.Find("Player " + (p + 1)).GetChild(0).childCount) + "*";
				for(int tiles = 0; tiles < transform.Find("Player " + (p + 1)).GetChild(0).childCount; tiles++)
				{
					GUISettingss.gameChain += transform.Find("Player " + (p + 1)).GetChild(0).GetChild(tiles).GetComponent<TileInfo>().id + "*";
				}
			}
			
			TempSize = chainList.Count;
			GUISettingss.gameChain += chainList.Count + "*";
			for(int t = 0; t < chainList.Count; t++)
			{
				GUISettingss.gameChain += 	chainList[t].GetComponent<TileInfo>().id + "*" +
											chainList[t].transform.position.x + "*" +
											chainList[t].transform.position.y + "*" +
											chainList[t].transform.position.z + "*" +
											chainList[t].transform.eulerAngles.x + "*" +
											chainList[t].transform.eulerAngles.y + "*" +
											chainList[t].transform.eulerAngles.z + "*";
			}
			
			GUISettingss.gameChain +=  	playerController.pipPlacer_1.position.x + "*" + playerController.pipPlacer_1.position.y + "*" + playerController.pipPlacer_1.position.z + "*" +
										playerController.pipPlacer_1.eulerAngles.x + "*" + playerController.pipPlacer_1.eulerAngles.y + "*" + playerController.pipPlacer_1.eulerAngles.z + "*" +
										playerController.pipPlacer_1.GetComponent<PlacerInfo>().pipData + "*";
										
			GUISettingss.gameChain +=  	playerController.pipPlacer_2.position.x + "*" + playerController.pipPlacer_2.position.y + "*" + playerController.pipPlacer_2.position.z + "*" +
										playerController.pipPlacer_2.eulerAngles.x + "*" + playerController.pipPlacer_2.eulerAngles.y + "*" + playerController.pipPlacer_2.eulerAngles.z + "*" + 
										playerController.pipPlacer_2.GetComponent<PlacerInfo>().pipData + "*";
										
			GUISettingss.gameChain += playerController.currentPlayer;
		}
	}
	
	/// <summary>
	/// Reads gameChain in the order SaveChainAndRacks wrote it, moving each saved tile out of
	/// tileBag by its id. Rack tiles go to their seats and chain tiles to their saved poses on the
	/// board. Then the placers and currentPlayer are restored. The chain must be non-empty, as any
	/// saved string has it.
	/// </summary>
	private void LoadChainAndRacks()
	{
		PlayerContoller playerController = GetComponent<PlayerContoller>();
		
		int position = 0;
		int count = 0;
		
		int chainCount = 0;
		
		int delimiter = 0;
		
		string[] parse = GUISettingss.gameChain.Split('*');
		
		for(int iPlayer = 0; iPlayer < GUISettingss.iPlayerCount; iPlayer++)
		{
			// parse[position] is this seat's tile count, and the ids follow it directly.
			for(int tiles = 0; tiles < int.Parse(parse[position]); tiles++)
			{
				count = position + tiles + 1;
				
				for(int tileNr = 0; tileNr < tileBag.Count; tileNr++)
				{
					if(tileBag[tileNr].GetComponent<TileInfo>().id == parse[count])
					{
						// The spacing uses numOfTiles rather than the restored count;
						// TempMainPlayerArrange below re-centres the rack anyway.
						float delta = 3.5f * (numOfTiles - 1);
				
						if(iPlayer > 0)
							tileBag[tileNr].layer = 8;
						tileBag[tileNr].transform.parent = transform.Find("Player " + (iPlayer + 1)).GetChild(0);
						tileBag[tileNr].transform.localPosition = new Vector3(tiles * 7 - delta, 0.5f, 0);
						tileBag[tileNr].transform.eulerAngles = transform.Find("Player " + (iPlayer + 1)).eulerAngles;
						tileBag[tileNr].GetComponent<TileInfo>().playerOwner = iPlayer;		
						tileBag.RemoveAt(tileNr);
						break;
					}
				}
			}
			
			// The next player's rack count follows this player's count and its tile ids, so an
			// empty rack moves on by one field.
			position += int.Parse(parse[position]) + 1;
			// mainPlayer is left pointing at the last seat handled.
			mainPlayer = transform.Find("Player " + (iPlayer + 1));
			TempMainPlayerArrange();
		}

		// After the last rack, position points at the chain count, and delimiter walks the seven
		// fields of each chain tile.
		chainCount = int.Parse(parse[position]);
		delimiter = position + 1;
		
		for(int chainTile = 0; chainTile < chainCount; chainTile++)
		{
			for(int tileNr = 0; tileNr < tileBag.Count; tileNr++)
			{
				// firstTile is picked up during the same bag scan, by the id FirstPlayer stored,
				// before that tile is moved to the chain.
				if(tileBag[tileNr].GetComponent<TileInfo>().id == PlayerPrefs.GetString("FirstTile"))
				{
					firstTile = tileBag[tileNr];
				}
				if(tileBag[tileNr].GetComponent<TileInfo>().id == parse[delimiter])
				{
					delimiter++;
					
					float X_value = float.Parse(parse[delimiter]);
					delimiter++;
					float Y_value = float.Parse(parse[delimiter]);
					delimiter++;
					float Z_value = float.Parse(parse[delimiter]);
					delimiter++;
					
					float X_value_R = float.Parse(parse[delimiter]);
					delimiter++;
					float Y_value_R = float.Parse(parse[delimiter]);
					delimiter++;
					float Z_value_R = float.Parse(parse[delimiter]);
					delimiter++;
					
					tileBag[tileNr].transform.position = new Vector3(X_value, Y_value, Z_value);
					tileBag[tileNr].transform.eulerAngles = new Vector3(X_value_R, Y_value_R, Z_value_R);
					// Restored chain tiles go to layer 0 and cast shadows, while bag tiles were
					// made with shadows off.
					tileBag[tileNr].GetComponent<TileInfo>().isPlaced = true;
					tileBag[tileNr].transform.parent = playerController.board;
					tileBag[tileNr].layer = 0;
					tileBag[tileNr].GetComponent<Renderer>().castShadows = true;
					
					chainList.Add(tileBag[tileNr]);
					tileBag.RemoveAt(tileNr);
				}
			}
		}
		
		// After the chain come the seven pipPlacer_1 fields: x, y, z, angles x, y, z, then the
		// open pip.
		float X_Value = float.Parse(parse[delimiter]);
		delimiter++;
		float Y_Value = float.Parse(parse[delimiter]);
		delimiter++;
		float Z_Value = float.Parse(parse[delimiter]);
		delimiter++;
		
		playerController.pipPlacer_1.position = new Vector3(X_Value, Y_Value, Z_Value);
		
		float X_Value_R = float.Parse(parse[delimiter]);
		delimiter++;
		float Y_Value_R = float.Parse(parse[delimiter]);
		delimiter++;
		float Z_Value_R = float.Parse(parse[delimiter]);
		delimiter++;
		
		playerController.pipPlacer_1.eulerAngles = new Vector3(X_Value_R, Y_Value_R, Z_Value_R);
		
		playerController.pipPlacer_1.GetComponent<PlacerInfo>().pipData = int.Parse(parse[delimiter]);
		delimiter++;
		
		X_Value = float.Parse(parse[delimiter]);
		delimiter++;
		Y_Value = float.Parse(parse[delimiter]);
		delimiter++;
		Z_Value = float.Parse(parse[delimiter]);
		delimiter++;
		
		playerController.pipPlacer_2.position = new Vector3(X_Value, Y_Value, Z_Value);
		
		X_Value_R = float.Parse(parse[delimiter]);
		delimiter++;
		Y_Value_R = float.Parse(parse[delimiter]);
		delimiter++;
		Z_Value_R = float.Parse(parse[delimiter]);
		delimiter++;
		
		playerController.pipPlacer_2.eulerAngles = new Vector3(X_Value_R, Y_Value_R, Z_Value_R);
		
		playerController.pipPlacer_2.GetComponent<PlacerInfo>().pipData = int.Parse(parse[delimiter]);
		delimiter++;
		
		// The last field is the seat whose turn it was at save time.
		playerController.currentPlayer = int.Parse(parse[delimiter]);
		
		if(chainList[0].GetComponent<TileInfo>().upperValue == chainList[0].GetComponent<TileInfo>().lowerValue)
		{
			playerController.PlacerEnabler(playerController.pipPlacer_1, true);
		}
		else
			playerController.PlacerEnabler(playerController.pipPlacer_1, false);
			
		if(chainList[chainList.Count - 1].GetComponent<TileInfo>().upperValue == chainList[chainList.Count - 1].GetComponent<TileInfo>().lowerValue)
		{
			playerController.PlacerEnabler(playerController.pipPlacer_2, true);
		}
		else
			playerController.PlacerEnabler(playerController.pipPlacer_2, false);
			
		// Only pipPlacer_1 runs the adjacency check, as at the end of RearrangeChain.
		StartCoroutine(playerController.pipPlacer_1.GetComponent<PlacerInfo>().CheckAdjacentTiles());
	}
	
	#endregion
}
