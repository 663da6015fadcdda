/*
 * Runs the turn loop of a domino game in a Unity scene. It lets a human drag a rack tile, or the
 * whole chain, with the mouse, and snaps a dropped tile onto one of the two chain-end placers. It
 * also runs a timed computer opponent, and it sends and applies online moves as '#'-separated
 * strings. Each end placer (pipPlacer_1 and pipPlacer_2) holds the open pip value in pipData, and
 * its child colliders mark where the next tile may land. GameInfo.chainList keeps the chain in
 * order: placer 1 inserts at the front and placer 2 appends. Every placement ends with the same
 * steps: rearrange the racks, re-check the racks and the bag, then NextPlayer or the all-racks
 * check once the bag is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;


public class PlayerContoller : MonoBehaviour
{


	/// <summary>
	/// Turn flags shared by Update, OnGUI, AICheck and the coroutines. isAI, passAndPlayWait and
	/// drawTileWait each block mouse dragging while set. A non-null firstTile means the opening
	/// tile is still unplayed. secondMove is true only from the opening placement until the next
	/// tile lands. flipTiles decides whether FlipCurrentPlayerTiles turns the rack tiles face down
	/// (180) or face up (0).
	/// </summary>
	public bool canAdd, secondMove, isCenterSet, keepStealing, doubleClick, doubleClickAux, canDoubleClick, flipTiles = true, isAI, AILastCheck = true, passAndPlayWait, drawTileWait;
	/// <summary>
	/// Zero-based seat index; the rack objects are named "Player 1".."Player N", so lookups use
	/// currentPlayer+1. In online mode, seat 0 is the local player.
	/// </summary>
	public int currentPlayer;
	/// <summary>
	/// Time.time deadline that ends the double-click window opened by doubleClickAux.
	/// </summary>
	private float nextMouse;
	/// <summary>
	/// Virtual GUI width. On small or mobile screens OnGUI lays out buttons as if the screen were
	/// this many pixels wide.
	/// </summary>
	private int widthLimit = 1280;
	/// <summary>
	/// mouseRate is the double-click window in seconds. AIWaitTime is the pause before a computer
	/// seat moves.
	/// </summary>
	private float mouseRate = .25f, AIWaitTime = 3f;
	/// <summary>
	/// Mouse position when a rack tile was grabbed. The tile starts following the cursor only after
	/// the mouse moves more than 4 pixels from here.
	/// </summary>
	public Vector3 tileHitPrevPos;
	public Transform currentTile;
	public Transform currentTileDoubleClick;
	/// <summary>
	/// One static hit record reused by every raycast in Update, so each cast overwrites it. Any
	/// later check reads whatever the most recent cast stored.
	/// </summary>
	public static RaycastHit hitChecker;
	/// <summary>
	/// pipPlacer_1 and pipPlacer_2 are the two open chain ends. firstPlacer and firstPlacerGuide
	/// serve the opening tile, placerGuide shows where a dragged tile would snap, and humanTile
	/// carries a double-clicked tile into AICheck.
	/// </summary>
	public Transform pipPlacer_1, pipPlacer_2, firstPlacer, firstPlacerGuide, placerGuide, board, humanTile;
	public GameObject firstTile;
	public AudioClip yourTurn;
	public AudioClip[] passAndPlayTurns;
	public AudioClip dragTheTile;
	public AudioClip tileToPlace;
	/// <summary>
	/// Indexed by seat: the two open pip values a seat last failed to match. A seat's entry is
	/// cleared when it places a tile, and the hard AI reads the entry of the seat that plays next.
	/// </summary>
	private List<List<int>> playersMissingTiles;
	public OnlineManager onlineMngr;
	/// <summary>
	/// Chain-drag bookkeeping. chainInit is where the drag started, chainTempOffset is the
	/// displacement in the current drag, and chainOffset is the running total. Outgoing online
	/// positions subtract chainOffset and incoming ones add it back, so both sides exchange
	/// positions as if the chain had not been moved.
	/// </summary>
	Vector3 chainInit;
	Vector3 chainTempOffset;
	Vector3 chainOffset;
	bool isMobile;



	/// <summary>
	/// Flags iOS and Android builds, which makes OnGUI always use the scaled 1280-wide layout.
	/// </summary>
	void Start()
	{
		if((Application.platform == RuntimePlatform.IPhonePlayer)||(Application.platform == RuntimePlatform.Android))
		{
			isMobile = true;
		}
	}

	GameInfo GI;

	/// <summary>
	/// Must run before Update or OnGUI touch GI or playersMissingTiles, because it is the only
	/// place either is set. A new game hands the first turn to the owner of the opening tile. A
	/// resumed game keeps the current value of currentPlayer and destroys the opening placer.
	/// </summary>
	public void  Start_Co(){
		GI = Camera.main.GetComponent<GameInfo>();

		keepStealing = GUISettingss.keepStealing;
		playersMissingTiles = new List<List<int>>();

		// One empty list per seat, so playersMissingTiles[seat] is valid for every seat index
		// NextPlayer can produce.
		for(int i = 0; i < GI.numberOfPlayers; i++){
			playersMissingTiles.Add(new List<int>());
		}

		if(GUISettingss.startNewGame)
		{

			PlacerInfo pManager = GameObject.Find("First").GetComponent<PlacerInfo>();

			// The owner of the opening tile that GameInfo picks becomes the starting seat.
			firstTile = GI.FirstPlayer();
			GI.firstTile = firstTile;

			currentPlayer = firstTile.GetComponent<TileInfo>().playerOwner;

			// Online, only seat 0 is local, so the turn sound plays only when the local player
			// starts.
			if(GUISettingss.onlinemode){
				if(currentPlayer == 0){
					GetComponent<AudioSource>().clip = yourTurn;
					GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
					GetComponent<AudioSource>().Play();
				}
			}else{
				// GUISettingss.players[seat] marks human seats. Pass-and-play uses a per-seat clip
				// from passAndPlayTurns, so that array needs an entry for every human seat.
				if(currentPlayer == 0 || GUISettingss.players[currentPlayer]){
					if(GUISettingss.passAndPlay){
						GetComponent<AudioSource>().clip = passAndPlayTurns[currentPlayer];
					}else{
						GetComponent<AudioSource>().clip = yourTurn;
					}
					GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
					GetComponent<AudioSource>().Play();
				}
			}


			// The "First" placer learns both values of the opening tile.
			pManager.firstUpper = firstTile.GetComponent<TileInfo>().upperValue;
			pManager.firstLower = firstTile.GetComponent<TileInfo>().lowerValue;
			// Seat index 0 maps to the child "Player 1".
			GI.mainPlayer = transform.Find( "Player "+(currentPlayer+1));

			// A non-human seat other than 0 that owns the opening tile starts the AI coroutine.
			// Online mode is excluded because the remote seat's moves arrive through
			// OnlineManager.newMove.
			if(firstTile.GetComponent<TileInfo>().playerOwner > 0 && !GUISettingss.players[currentPlayer] && !GUISettingss.onlinemode)
			{
				isAI = true;
				StartCoroutine(AI());
			}
		}else
		{
			// The opening tile is already on the board in a resumed game, so its placer is
			// removed.
			Destroy(firstPlacer.gameObject);

			GI.mainPlayer = transform.Find( "Player "+(currentPlayer+1));

			// AI seats start thinking right away. Human seats get the pass-and-play sound and a
			// CheckPips to set canAdd.
			if(currentPlayer > 0 && !GUISettingss.players[currentPlayer])
			{
				isAI = true;
				StartCoroutine(AI());
			}else
			{
				if(GUISettingss.players[currentPlayer]&&GUISettingss.passAndPlay){

					if(GUISettingss.passAndPlay){
						GetComponent<AudioSource>().clip = passAndPlayTurns[currentPlayer];
					}else{
						GetComponent<AudioSource>().clip = yourTurn;
					}
					GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
					GetComponent<AudioSource>().Play();
				}

				// Sets canAdd for the human seat about to play.
				CheckPips();
			}
		}

		// Greys out every rack except the current seat's rack.
		ChangeOtherPlayersMaterials();
	}
	/// <summary>
	/// Draws the pass-and-play Flip button. It also turns a second click into doubleClickAux for
	/// Update.
	/// </summary>
	void  OnGUI (){
		float w = Screen.width;
		float h = Screen.height;

		// Scales the GUI matrix by Screen.width/1280 and works in virtual coordinates. Example: on
		// a 640x360 screen the scale is 0.5, w becomes 1280 and h becomes 1280*360/640 = 720. The
		// button at (0.16w, 0.76h) then sits at virtual (204.8, 547.2).
		if(Screen.width < GUISettingss.widthLimit || isMobile)
		{
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0,new Vector3(0,1,0)), 
			                           new Vector3(1f * Screen.width / widthLimit, 1f * Screen.width / widthLimit, 1.0f));

			w = widthLimit;

			h = widthLimit * Screen.height / Screen.width;
		}

		Event currentEvent = Event.current;

		// A second mouse-down counts only while Update has set canDoubleClick, meaning the hovered
		// tile can be played.
		if(currentEvent.isMouse && currentEvent.type == EventType.MouseDown && currentEvent.clickCount == 2 && canDoubleClick){
			doubleClickAux = true;
		}

		// The Flip button appears only in pass-and-play, on a human turn, before the game ends.
		if(GUISettingss.passAndPlay)
		{
			if(currentPlayer == 0 || GUISettingss.players[currentPlayer])
			{
				if(!GI.endGame)
				{

					GUI.skin = GI.skinRest;

					if(GUI.Button(new Rect(w*0.16f, h*0.76f, 120,60), LanguageManager.GetText("Flip")))
					{
						// Each press toggles between face-down and face-up. The navigation toggle
						// also flips for seat 1 of a two-seat game or seat 2 of a four-seat game.
						flipTiles = !flipTiles;

						if((GI.numberOfPlayers == 2 && currentPlayer == 1) || (GI.numberOfPlayers == 4 && currentPlayer == 2))
						{
							GUINavegation.showNavigation = !GUINavegation.showNavigation;
						}

						FlipCurrentPlayerTiles();
					}
				}
			}
		}
	}

	/// <summary>
	/// Each frame does three things in order. It applies one pending online move, handles hover and
	/// double-click play, and then either handles a held mouse button or finishes a drop. While the
	/// button is held, the frame returns early, so the drop and snap logic runs only on the first
	/// frame after release.
	/// </summary>
	void  Update (){
		// Incoming move fields, split on '#': [0] tile id, [1] tile position, [2] tile rotation,
		// [3]/[4] placer 1 position/rotation, [5]/[6] placer 2 position/rotation, [7]/[8] the two
		// pipData values, [9] placer number (1 front, 2 back). Vectors are "x,y,z" parsed with the
		// invariant culture, so '.' is the decimal mark on every device.
		if(GUISettingss.onlinemode && OnlineManager.newMove != string.Empty)
		{
			string[] newMove = OnlineManager.newMove.Split("#"[0]);
			// Clearing the shared string right away means the same move is applied only once.
			OnlineManager.newMove = string.Empty;
			string tileID = newMove[0];
			string[] auxiliar = newMove[1].Split(","[0]);
			// Adds the local chainOffset to x and z, undoing the subtraction SendNewMove made on
			// the sender's side.
			Vector3 tilePos = new Vector3(float.Parse(auxiliar[0], CultureInfo.InvariantCulture)+chainOffset.x, float.Parse(auxiliar[1], CultureInfo.InvariantCulture), float.Parse(auxiliar[2], CultureInfo.InvariantCulture)+chainOffset.z);
			auxiliar = newMove[2].Split(","[0]);
			Vector3 tileRot = new Vector3(float.Parse(auxiliar[0], CultureInfo.InvariantCulture), float.Parse(auxiliar[1], CultureInfo.InvariantCulture), float.Parse(auxiliar[2], CultureInfo.InvariantCulture));
			auxiliar = newMove[3].Split(","[0]);
			Vector3 pp1Pos = new Vector3(float.Parse(auxiliar[0], CultureInfo.InvariantCulture)+chainOffset.x, float.Parse(auxiliar[1], CultureInfo.InvariantCulture), float.Parse(auxiliar[2], CultureInfo.InvariantCulture)+chainOffset.z);
			auxiliar = newMove[4].Split(","[0]);
			Vector3 pp1Rot = new Vector3(float.Parse(auxiliar[0], CultureInfo.InvariantCulture), float.Parse(auxiliar[1], CultureInfo.InvariantCulture), float.Parse(auxiliar[2], CultureInfo.InvariantCulture));
			auxiliar = newMove[5].Split(","[0]);
			Vector3 pp2Pos = new Vector3(float.Parse(auxiliar[0], CultureInfo.InvariantCulture)+chainOffset.x, float.Parse(auxiliar[1], CultureInfo.InvariantCulture), float.Parse(auxiliar[2], CultureInfo.InvariantCulture)+chainOffset.z);
			auxiliar = newMove[6].Split(","[0]);
			Vector3 pp2Rot = new Vector3(float.Parse(auxiliar[0], CultureInfo.InvariantCulture), float.Parse(auxiliar[1], CultureInfo.InvariantCulture), float.Parse(auxiliar[2], CultureInfo.InvariantCulture));
			pipPlacer_1.GetComponent<PlacerInfo>().pipData = int.Parse(newMove[7]);
			pipPlacer_2.GetComponent<PlacerInfo>().pipData = int.Parse(newMove[8]);
			int placerNumber = int.Parse(newMove[9]);

			Transform tile = null;

			// The remote player's tiles live in the "Player 2" rack. If no id matches, tile stays
			// null, so the id must name a tile in that rack.
			foreach(Transform item  in transform.Find("Player 2").Find("Player Rack")){
				if(item.GetComponent<TileInfo>().id == tileID){
					tile = item;
				}
			}

			tile.position = tilePos;
			tile.eulerAngles = tileRot;
			pipPlacer_1.position = pp1Pos;
			pipPlacer_1.eulerAngles = pp1Rot;
			pipPlacer_2.position = pp2Pos;
			pipPlacer_2.eulerAngles = pp2Rot;

			// Moves the tile from the rack onto the board and into layer 0, where the chain-drag
			// raycast (mask 1 << 0) can hit it.
			tile.transform.parent = board;
			tile.GetComponent<AudioSource>().clip = tile.GetComponent<TileInfo>().placedAudio;
			tile.GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
			tile.GetComponent<AudioSource>().pitch = Random.Range(.9f, 1.2f);
			tile.GetComponent<AudioSource>().Play();
			tile.gameObject.GetComponent<TileInfo>().isPlaced = true;
			tile.gameObject.GetComponent<Renderer>().castShadows = true;
			tile.gameObject.layer = 0;
			// A pending opening tile means this move is the opening tile. It starts chainList and
			// removes the "First" placer. A double opens both ends' Main colliders; any other tile
			// opens the side colliders.
			if(firstTile != null)
			{
				GameInfo.chainList.Add(tile.gameObject);
				firstTile = null;
				secondMove = true;
				Transform firstPlacerAux = GameObject.Find("First").transform;
				Destroy(firstPlacerAux.gameObject);
				if(tile.GetComponent<TileInfo>().upperValue == tile.GetComponent<TileInfo>().lowerValue)
				{
					PlacerEnabler(pipPlacer_1, true);
					PlacerEnabler(pipPlacer_2, true);
				}else
				{
					PlacerEnabler(pipPlacer_1, false);
					PlacerEnabler(pipPlacer_2, false);
				}
			}else
			{
				// Placer 1 grows the front of chainList and placer 2 the back, matching the local
				// placement paths. A double reopens that placer's Main collider.
				if(placerNumber == 1)
				{
					GameInfo.chainList.Insert(0, tile.gameObject);
					if(tile.GetComponent<TileInfo>().upperValue == tile.GetComponent<TileInfo>().lowerValue)
					{
						PlacerEnabler(pipPlacer_1, true);
					}else
					{
						PlacerEnabler(pipPlacer_1, false);
					}

					StartCoroutine(pipPlacer_1.GetComponent<PlacerInfo>().CheckPlacers(false, tile.gameObject, .5f));
					StartCoroutine(pipPlacer_1.GetComponent<PlacerInfo>().CheckAdjacentTiles());
				}

				if(placerNumber == 2)
				{
					GameInfo.chainList.Add(tile.gameObject);
					if(tile.GetComponent<TileInfo>().upperValue == tile.GetComponent<TileInfo>().lowerValue)
					{
						PlacerEnabler(pipPlacer_2, true);
					}else
					{
						PlacerEnabler(pipPlacer_2, false);
					}

					StartCoroutine(pipPlacer_2.GetComponent<PlacerInfo>().CheckPlacers(false, tile.gameObject, .5f));
					StartCoroutine(pipPlacer_2.GetComponent<PlacerInfo>().CheckAdjacentTiles());
				}
			}

			// Clears secondMove once the chain has more than one tile. After only the opening tile
			// (Count 1) it stays true for the second placement.
			if(secondMove && GameInfo.chainList.Count > 1)
			{
				secondMove = false;
			}

			AddTile aTile = transform.Find("Add Tile").GetComponent<AddTile>();

			// End-of-turn steps shared with the local drop path. The turn passes only while the
			// bag still has tiles; with an empty bag AddTile checks every rack instead.
			GI.TempMainPlayerArrange();
			CheckPips();
			GI.CheckPlayersRack();
			aTile.ChecPipsInBag();
			if(!GI.endGame && !AddTile.isBagEmpty)
			{
				NextPlayer();
			}
			if(!GI.endGame && AddTile.isBagEmpty)
			{
				aTile.CheckAllPlayersRack();
			}
		}


		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition); 
		Ray cRay = new Ray();

		// Double-click timing. Example: a double-click at t=10.0 sets nextMouse to 10.25. A button
		// release at 10.1 sets doubleClick, which stays true until Time.time passes 10.25.
		if(doubleClickAux)
		{
			doubleClickAux = false;
			nextMouse = Time.time + mouseRate;
		}

		if(Input.GetMouseButtonUp(0) && nextMouse > Time.time){
			doubleClick = true;
		}

		if(doubleClick && Time.time > nextMouse){
			doubleClick = false;
		}

		// Hover logic for human seats. The ray only hits layer 8, where tiles sitting in a rack
		// are kept.
		if(GUISettingss.players[currentPlayer]){

			if (Physics.Raycast (ray, out hitChecker, 1000, 1 << 8)) {
				if(hitChecker.transform.name == "Tile"){
					CameraControl.blockInputs = true;

					if(!hitChecker.transform.GetComponent<TileInfo>().isPlaced && GUISettingss.players[currentPlayer] && !GI.endGame){
						if(hitChecker.transform.GetComponent<TileInfo>().playerOwner == currentPlayer)
						{
							currentTileDoubleClick = hitChecker.transform;
							
							currentTileDoubleClick.GetComponent<TileInfo>().prevPos = currentTileDoubleClick.localPosition;
							
							TileInfo cPTD = currentTileDoubleClick.GetComponent<TileInfo>();
							
							int upper = pipPlacer_1.GetComponent<PlacerInfo>().pipData;
							int lower = pipPlacer_2.GetComponent<PlacerInfo>().pipData;

							// canDoubleClick is allowed only if the hovered tile shares a pip with
							// either open end.
							if(cPTD.upperValue == upper || cPTD.lowerValue == upper || cPTD.upperValue == lower || cPTD.lowerValue == lower){
								canDoubleClick = true;
								if(doubleClick){
									bool tileSent = false;

									// Auto-play needs the two ends to differ and the tile to be
									// other than exactly the pair of open ends in either order.
									// Example: with ends 3 and 5, tile 3|6 is sent, but tile 3|5
									// (or 5|3) only plays the drag prompt. With equal ends nothing
									// is auto-sent.
									if(upper != lower){
										if(upper != cPTD.upperValue || lower != cPTD.lowerValue)
										if(upper != cPTD.lowerValue || lower != cPTD.upperValue){
											canDoubleClick = false;
											passAndPlayWait = true;
											// AICheck places humanTile as if it were the
											// computer's choice. passAndPlayWait then blocks
											// dragging until the next human turn clears it.
											humanTile = currentTileDoubleClick;
											flipTiles = true;
											GUINavegation.showNavigation = true;
											AICheck();
											
											humanTile = null;
											currentTileDoubleClick = null;
											StartCoroutine(SaveAuxiliar());
											tileSent = true;
										}
									}
									if(!tileSent && !GetComponent<AudioSource>().isPlaying){
										GetComponent<AudioSource>().clip = dragTheTile;
										GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
										GetComponent<AudioSource>().Play();
									}

								}
							}else{
								canDoubleClick = false;
							}

							// Double-clicking the opening tile sends it through AICheck's
							// first-tile branch.
							if(firstTile != null){
								if(firstTile.transform == currentTileDoubleClick){
									canDoubleClick = true;
									if(doubleClick){
										canDoubleClick = false;
										flipTiles = true;
										GUINavegation.showNavigation = true;
										AICheck();
										
										currentTileDoubleClick = null;
									}
								}else{
									canDoubleClick = false;
								}
							}
						}
					}
				}
			}else{
				canDoubleClick = false;
			}
		}


		// Dragging is blocked while an AI move, a turn hand-over or a draw is pending.
		if(Input.GetMouseButton(0) && !isAI && !passAndPlayWait && !drawTileWait){

			if(!GUISettingss.onlinemode || currentPlayer == 0){
				//recoge ficha
				if (Physics.Raycast (ray, out hitChecker, 1000, 1 << 8) && currentTile == null && hitChecker.transform.name == "Tile" && !hitChecker.transform.GetComponent<TileInfo>().isPlaced && GUISettingss.players[currentPlayer] && !GI.endGame) {
					// Saves the rack position and rotation so a failed drop can restore them.
					// Layer 2 is Unity's Ignore Raycast layer, so later casts, including the
					// downward cRay, pass through the held tile.
					if(hitChecker.transform.GetComponent<TileInfo>().playerOwner == currentPlayer)
					{
						tileHitPrevPos = Input.mousePosition;

						currentTile = hitChecker.transform;
						
						currentTile.GetComponent<TileInfo>().prevPos = currentTile.localPosition;
						currentTile.GetComponent<TileInfo>().prevRot = currentTile.localEulerAngles;
						
						currentTile.gameObject.GetComponent<Renderer>().castShadows = true;
						currentTile.gameObject.layer = 2;
					}
				}
				
				//recoge chain
				if (Physics.Raycast (ray, out hitChecker, 1000, 1 << 0) && currentTile == null && hitChecker.transform.name == "Tile") {
					CameraControl.blockInputs = true;
					if(hitChecker.transform.GetComponent<TileInfo>().isPlaced && !isCenterSet)
					{
						if(currentPlayer == 0 || GUISettingss.players[currentPlayer] || GI.endGame){
							GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
							isCenterSet = true;
							currentTile = GI.chainCenterHelper;
							currentTile.position = hitChecker.transform.position;
							chainInit = currentTile.position;
							foreach(GameObject item in GameInfo.chainList)
							{
								item.transform.parent = currentTile;
								item.layer = 2;
							}
							pipPlacer_1.parent = pipPlacer_2.parent = currentTile;
							for(int i = 0; i < players.Length; ++i)
							{
								players[i].transform.Find("Player Rack Background").gameObject.layer = 2;
							}
							foreach(Transform item in transform.Find("Player "+(currentPlayer+1)).Find("Player Rack")){
								item.gameObject.layer = 2;
							}
							pipPlacer_1.gameObject.SetActive(false);
							pipPlacer_2.gameObject.SetActive(false);
						}

					}
				}

				
				//mueve en el tablero
				if(currentTile != null && hitChecker.transform != null) {
					if(firstTile != null && currentTile == firstTile.transform){
						firstPlacerGuide.position = Vector3.zero;
						firstPlacerGuide.GetComponent<Renderer>().enabled = true;
					}

					// currentTile has a name other than "Tile" only while it is the chain helper.
					// The chain stays inside ±110 on x and z, and chainTempOffset tracks how far
					// it has moved from chainInit.
					if(currentTile.name != "Tile") {
						if(Mathf.Abs(hitChecker.point.x) <= 110)
						{
							if(Mathf.Abs(hitChecker.point.z) <= 110)
							{
								currentTile.position = hitChecker.point+new Vector3(0, 1, 0);
								chainTempOffset = currentTile.position - chainInit;
							}
						}
					}else{
						// isPicked keeps the tile following once it has left the 4-pixel dead
						// zone, even if the mouse comes back close.
						if(Vector3.Distance(tileHitPrevPos, Input.mousePosition) > 4 || currentTile.GetComponent<TileInfo>().isPicked)
						{
							currentTile.GetComponent<TileInfo>().isPicked = true;

							// Each halving moves the point halfway back toward the hit point, so
							// the tile sits one-eighth of the way from the hit point toward this
							// object. Example: hit y 0 and this object at y 80 give a hover height
							// of y 10.
							Vector3 maxRayHeight = new Vector3((transform.position.x+hitChecker.point.x)/2, (transform.position.y+hitChecker.point.y)/2, (transform.position.z+hitChecker.point.z)/2);
							Vector3 midRayHeight = new Vector3((maxRayHeight.x+hitChecker.point.x)/2, (maxRayHeight.y+hitChecker.point.y)/2, (maxRayHeight.z+hitChecker.point.z)/2);
							Vector3 minRayHeight = new Vector3((midRayHeight.x+hitChecker.point.x)/2, (midRayHeight.y+hitChecker.point.y)/2, (midRayHeight.z+hitChecker.point.z)/2);

							currentTile.position = minRayHeight;
							// Over the object named "Mesa", the tile takes that object's x and z
							// tilt but keeps its own yaw.
							if(hitChecker.transform.name == "Mesa"){								
								currentTile.eulerAngles = new Vector3(hitChecker.transform.eulerAngles.x, currentTile.eulerAngles.y, hitChecker.transform.eulerAngles.z);
							}
						}
					}
				}
				
				//dibujo de raycast
				if( currentTile != null){
					
					// Casts down from the held tile to find the placer beneath it.
					cRay = new Ray(currentTile.position, -Vector3.up);
					Debug.DrawRay(cRay.origin,cRay.direction * 100,Color.green);
					
				}
				
				//rota tile cuando pasa por Tile Placer.
				if (Physics.Raycast (cRay, out hitChecker) && currentTile != null && currentTile.name == "Tile") {
					// Preview only: children tagged "Other" belong to a placer. A yaw of 180 when
					// the upper value matches turns the tile so its matching half faces the chain.
					if(hitChecker.transform.tag == "Other")
					{
						float correctYaw = 0f;
						
						int upper = currentTile.GetComponent<TileInfo>().upperValue;
						int lower = currentTile.GetComponent<TileInfo>().lowerValue;
						int pip = hitChecker.transform.parent.GetComponent<PlacerInfo>().pipData;
						
						if(upper == pip)
						{
							correctYaw = 180;
						}else
						{
							correctYaw = 0;
						}

						if(upper == pip || lower == pip)
						{
							// Non-doubles preview on any matching child except "UpAux", and
							// placerGuide marks the landing spot.
							if(upper != lower && hitChecker.transform.name != "UpAux")
							{
								iTween.RotateTo(currentTile.gameObject, iTween.Hash("rotation", hitChecker.transform.eulerAngles+new Vector3(0, correctYaw, 0), "time", 0.5f));
								placerGuide.GetComponent<Renderer>().enabled = true;
								placerGuide.position = hitChecker.transform.position;
								placerGuide.eulerAngles = hitChecker.transform.eulerAngles;
							}
						}
						
						// A matching double previews crosswise (+90 yaw) on "Up" or "UpAux". Its
						// guide is pulled back 2.5 units along the child's forward axis, the same
						// offset the real placement uses.
						if(upper == lower)
						{
							if(hitChecker.transform.name == "Up" || hitChecker.transform.name == "UpAux"){
								if(pip == upper)
								{
									iTween.RotateTo(currentTile.gameObject, iTween.Hash("rotation", hitChecker.transform.eulerAngles+new Vector3(0, 90, 0), "time", 0.5f));
									placerGuide.GetComponent<Renderer>().enabled = true;
									placerGuide.position = hitChecker.transform.position;
									placerGuide.position -= hitChecker.transform.forward*2.5f;
									placerGuide.eulerAngles = hitChecker.transform.eulerAngles+new Vector3(0, 90, 0);
								}
							}
						}
					}else if(hitChecker.transform.name == "First")
					{
						iTween.RotateTo(currentTile.gameObject, iTween.Hash("rotation", hitChecker.transform.eulerAngles, "time", 0.5f));
					}else{
						placerGuide.GetComponent<Renderer>().enabled = false;
					}
				}


				
				Debug.DrawRay(ray.origin, ray.direction*100, Color.red);
				// Refreshes hitChecker from the mouse ray. The return then skips the drop logic
				// for as long as the button stays held.
				Physics.Raycast(ray, out hitChecker);
				return;
			}
		}

		//Coloca ficha
		if( currentTile != null && currentTile.name != "Tile")
		{
			chainOffset = chainOffset + chainTempOffset;
			GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
			currentTile = null;
			isCenterSet = false;
			foreach(GameObject item in GameInfo.chainList)
			{
				item.transform.parent = board;
				item.layer = 0;
			}
			pipPlacer_1.parent = pipPlacer_2.parent = board;
			for(int i = 0; i < players.Length; ++i)
			{
				players[i].transform.Find("Player Rack Background").gameObject.layer = 0;
			}
			foreach(Transform item in transform.Find("Player "+(currentPlayer+1)).Find("Player Rack")){
				item.gameObject.layer = 8;
			}
			pipPlacer_1.gameObject.SetActive(true);
			pipPlacer_2.gameObject.SetActive(true);
		}

		//solo existira currentTile si se esta recogiendo una ficha, no una cadena
		if( currentTile != null && currentTile.name == "Tile"){

			cRay = new Ray(currentTile.position, -Vector3.up);
		}
		
		// Runs once, on the first frame after releasing a tile. The snap rules are tried in order
		// and any success sets isPlaced; otherwise the tile goes back to the rack.
		if(currentTile != null)//caja mano derecha
		{
			PlacerInfo pInfo = null;
			TileInfo cTInfo = currentTile.GetComponent<TileInfo>();
			
			if (Physics.Raycast (cRay, out hitChecker)) {

				//comprueba firstPlacer
				if(firstTile != null && hitChecker.transform.name == "First" && cTInfo.upperValue == firstTile.GetComponent<TileInfo>().upperValue && cTInfo.lowerValue == firstTile.GetComponent<TileInfo>().lowerValue)
				{
					if(currentTile.GetComponent<iTween>())
					{
						iTween.Stop(currentTile.gameObject);
					}
					
					iTween.MoveTo(currentTile.gameObject, iTween.Hash("position", hitChecker.transform, "time", 0.25f));
					currentTile.eulerAngles = hitChecker.transform.eulerAngles;

					StartCoroutine(SaveAuxiliar());
					
					pipPlacer_1.GetComponent<PlacerInfo>().pipData = currentTile.GetComponent<TileInfo>().upperValue;
					pipPlacer_2.GetComponent<PlacerInfo>().pipData = currentTile.GetComponent<TileInfo>().lowerValue;
					
					pipPlacer_1.position = hitChecker.transform.position;
					pipPlacer_1.eulerAngles = currentTile.eulerAngles;
					pipPlacer_2.position = hitChecker.transform.position;
					pipPlacer_2.eulerAngles = currentTile.eulerAngles;
					
					// A double turns the placers ±90 and pushes them 2.5 units forward to its two
					// long sides, opening their Main colliders. Otherwise placer 2 turns 180 to
					// face the far end and both open their side colliders.
					if(cTInfo.upperValue == cTInfo.lowerValue)
					{
						pipPlacer_1.eulerAngles += new Vector3(0, -90, 0);
						pipPlacer_1.position += pipPlacer_1.forward*2.5f;
						pipPlacer_2.eulerAngles += new Vector3(0, 90, 0);
						pipPlacer_2.position += pipPlacer_2.forward*2.5f;
						
						PlacerEnabler(pipPlacer_1, true);
						PlacerEnabler(pipPlacer_2, true);
					}else
					{
						pipPlacer_2.eulerAngles += new Vector3(0, 180, 0);
						
						PlacerEnabler(pipPlacer_1, false);
						PlacerEnabler(pipPlacer_2, false);
					}
					
					GameInfo.chainList.Add(currentTile.gameObject);
					
					// Removes the "First" placer so it can't be hit again.
					Destroy(hitChecker.transform.gameObject);
					
					firstPlacerGuide.GetComponent<Renderer>().enabled = false;
					
					cTInfo.isPlaced = true;
					firstTile = null;

				
					secondMove = true;
				}
					
				// "Main" spots accept any tile that shares the open pip. Example: pipData 4 and
				// tile 4|6 leave 6 as the new open end, and the tile turns 180 so its 4 touches
				// the chain.
				if(hitChecker.transform.name == "Main")
				{
					pInfo = hitChecker.transform.parent.GetComponent<PlacerInfo>();
					
					//comprueba mano derecha
					if(cTInfo.upperValue == pInfo.pipData || cTInfo.lowerValue == pInfo.pipData)
					{
						if(currentTile.GetComponent<iTween>())
						{
							iTween.Stop(currentTile.gameObject);
						}

						iTween.MoveTo(cTInfo.gameObject, iTween.Hash("position", hitChecker.transform.position, "time", 0.25f));
						currentTile.eulerAngles = hitChecker.transform.eulerAngles;
						StartCoroutine(SaveAuxiliar());
						
						if(cTInfo.upperValue == pInfo.pipData)
						{
							pInfo.pipData = cTInfo.lowerValue;
							currentTile.eulerAngles += new Vector3(0, 180, 0);
						}else
						{
							pInfo.pipData = cTInfo.upperValue;
						}
						
						pInfo.transform.position = hitChecker.transform.position;
						pInfo.transform.eulerAngles = hitChecker.transform.eulerAngles;
						
						PlacerEnabler(pInfo.transform, false);
						
						// Placer 1 grows the front of chainList, any other placer the back.
						if(pInfo.name == "Tile Placer 1")
						{
							GameInfo.chainList.Insert(0, currentTile.gameObject);
						}else
						{
							GameInfo.chainList.Add(currentTile.gameObject);
						}
						cTInfo.isPlaced = true;
					}
				}else if(hitChecker.transform.tag == "Other")
				{
					pInfo = hitChecker.transform.parent.GetComponent<PlacerInfo>();
					
					//comprueba mano derecha
					if(cTInfo.upperValue == pInfo.pipData || cTInfo.lowerValue == pInfo.pipData)
					{
						if(cTInfo.upperValue != cTInfo.lowerValue  && hitChecker.transform.name != "UpAux")
						{
							if(currentTile.GetComponent<iTween>())
							{
								iTween.Stop(currentTile.gameObject);
							}

							iTween.MoveTo(cTInfo.gameObject, iTween.Hash("position", hitChecker.transform.position, "time", 0.25f));
							currentTile.eulerAngles = hitChecker.transform.eulerAngles;

							StartCoroutine(SaveAuxiliar());
							
							if(cTInfo.upperValue == pInfo.pipData)
							{
								pInfo.pipData = cTInfo.lowerValue;
								currentTile.eulerAngles += new Vector3(0, 180, 0);
							}else
							{
								pInfo.pipData = cTInfo.upperValue;
							}
							
							pInfo.transform.position = hitChecker.transform.position;
							pInfo.transform.eulerAngles = hitChecker.transform.eulerAngles;
							
							PlacerEnabler(pInfo.transform, false);
							
							if(pInfo.name == "Tile Placer 1")
							{
								GameInfo.chainList.Insert(0, currentTile.gameObject);

								// Only on the second tile of the game: landing on "LeftSide" of
								// one placer disables "RightSide" on the other placer, and
								// "RightSide" disables the other's "LeftSide".
								if(secondMove)
								{
									if(hitChecker.transform.name == "LeftSide")//cuando el primer replacer es de arriba
									{
										pipPlacer_2.Find("RightSide").GetComponent<Collider>().enabled = false;
									}else if(hitChecker.transform.name == "RightSide")
									{
										pipPlacer_2.Find("LeftSide").GetComponent<Collider>().enabled = false;
									}

									secondMove = false;
								}
							}else
							{
								GameInfo.chainList.Add(currentTile.gameObject);

								if(secondMove)
								{
									if(hitChecker.transform.name == "LeftSide")//cuando el second replacer es de arriba
									{
										pipPlacer_1.Find("RightSide").GetComponent<Collider>().enabled = false;
									}else if(hitChecker.transform.name == "RightSide")
									{
										pipPlacer_1.Find("LeftSide").GetComponent<Collider>().enabled = false;
									}
									
									secondMove = false;
								}
							}

							
							// Landing on "LeftUp" leaves only "RightSide" open on this placer, and
							// "RightUp" leaves only "LeftSide".
							if(hitChecker.transform.name == "LeftUp")
							{
								hitChecker.transform.parent.Find("LeftSide").GetComponent<Collider>().enabled = false;
								hitChecker.transform.parent.Find("RightSide").GetComponent<Collider>().enabled = true;
							}else if(hitChecker.transform.name == "RightUp")
							{
								hitChecker.transform.parent.Find("LeftSide").GetComponent<Collider>().enabled = true;
								hitChecker.transform.parent.Find("RightSide").GetComponent<Collider>().enabled = false;
							}
							
							cTInfo.isPlaced = true;
						}
					}
					// A double whose value equals the open pip lands crosswise on "Up" or "UpAux",
					// 2.5 units back. pipData keeps the same value and the placer reopens its Main
					// collider for the next tile.
					if(cTInfo.upperValue == pInfo.pipData && cTInfo.lowerValue == pInfo.pipData)
					{
						if(hitChecker.transform.name == "Up" || hitChecker.transform.name == "UpAux"){
							currentTile.position = hitChecker.transform.position;
							currentTile.eulerAngles = hitChecker.transform.eulerAngles;
							if(cTInfo.upperValue == pInfo.pipData && cTInfo.lowerValue == pInfo.pipData)
							{

								Vector3 newPos = currentTile.position;
								newPos -= pInfo.transform.forward*2.5f;
								pInfo.pipData = cTInfo.lowerValue;
								if(currentTile.GetComponent<iTween>())
								{
									iTween.Stop(currentTile.gameObject);
								}

								iTween.MoveTo(cTInfo.gameObject, iTween.Hash("position", newPos, "time", 0.25f));
								currentTile.eulerAngles += new Vector3(0, 90, 0);
								StartCoroutine(SaveAuxiliar());

								pInfo.transform.position = hitChecker.transform.position;
								pInfo.transform.eulerAngles = hitChecker.transform.eulerAngles;
								
								PlacerEnabler(pInfo.transform, true);
								
								if(pInfo.name == "Tile Placer 1")
								{
									GameInfo.chainList.Insert(0, currentTile.gameObject);
								}else
								{
									GameInfo.chainList.Add(currentTile.gameObject);
								}
								cTInfo.isPlaced = true;
							}
						}
					}

				}

				
				//si no esta colocada -> regresa, si lo esta -> envia
				if(!cTInfo.isPlaced)
				{
					if(currentTile.GetComponent<iTween>())
					{
						iTween.Stop(currentTile.gameObject);
					}
					currentTile.GetComponent<TileInfo>().isPicked = false;
					currentTile.gameObject.GetComponent<Renderer>().castShadows = false;
					currentTile.gameObject.layer = 8;
					
					currentTile.localPosition = cTInfo.prevPos;
					currentTile.localEulerAngles = cTInfo.prevRot;


					if(firstPlacerGuide.GetComponent<Renderer>().enabled)
						firstPlacerGuide.GetComponent<Renderer>().enabled = false;
							
					placerGuide.GetComponent<Renderer>().enabled = false;
				}else
				{
					// The placer number is 1 or 2, or 0 when the tile dropped on "First" and pInfo
					// stayed null.
					if(GUISettingss.onlinemode){
						int tPN = 0;
						if(pInfo != null && pInfo.name == "Tile Placer 1"){
							tPN = 1;
						}
						if(pInfo != null && pInfo.name == "Tile Placer 2"){
							tPN = 2;
						}
						StartCoroutine(SendNewMove(cTInfo.id, tPN, currentTile, pipPlacer_1, pipPlacer_2));
					}

					AddTile cTile = transform.Find("Add Tile").GetComponent<AddTile>();

					currentTile.GetComponent<TileInfo>().isPicked = false;
					currentTile.GetComponent<AudioSource>().clip = cTInfo.placedAudio;
					currentTile.GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
					currentTile.GetComponent<AudioSource>().pitch = Random.Range(.9f, 1.2f);
					currentTile.GetComponent<AudioSource>().Play();
					currentTile.gameObject.layer = 0;
				
					// Blocks input until NextPlayer (online) or StopAI clears it.
					passAndPlayWait = true;
					
					flipTiles = true;
					GUINavegation.showNavigation = true;
					
					// This seat just played, so its record of unmatched pips no longer applies.
					playersMissingTiles[currentPlayer].Clear();
					
					if(firstPlacerGuide.GetComponent<Renderer>().enabled)
						firstPlacerGuide.GetComponent<Renderer>().enabled = false;
					
					placerGuide.GetComponent<Renderer>().enabled = false;


					// For a non-double on a side spot, each collider sibling except "Main" and
					// "UpAux" copies the enabled state of the same-named object under the hit
					// spot's first child. That child's children preset which spots open next, so
					// every side spot needs such a child.
					if(hitChecker.transform.name != "First"){
						if( hitChecker.transform.name != "Main" && cTInfo.upperValue != cTInfo.lowerValue)
						{
							
							foreach(Transform item in hitChecker.transform.parent)
							{
								if(item.GetComponent<Collider>() && item.name != "Main" && item.name != "UpAux")
								{
									foreach(Transform _itm in hitChecker.transform.GetChild(0))
									{
										if(item.name == _itm.name)
										{
											item.GetComponent<Collider>().enabled = _itm.GetComponent<Collider>().enabled;
										}
									}
								}
							}
						}

						// Placer-side follow-up checks run as coroutines.
						StartCoroutine(pInfo.CheckPlacers(false, currentTile.gameObject, .5f));
						StartCoroutine(pInfo.CheckAdjacentTiles());
					}

					currentTile.parent = board;
					
					// Same end-of-turn steps as the online path above.
					GI.TempMainPlayerArrange();
					CheckPips();
					GI.CheckPlayersRack();
					cTile.ChecPipsInBag();
					if(!GI.endGame && !AddTile.isBagEmpty)
					{
						NextPlayer();
					}
					if(!GI.endGame && AddTile.isBagEmpty)
					{
						cTile.CheckAllPlayersRack();
					}
				}
			}

			// Releases the tile reference, so the snap logic runs only once per drop.
			currentTile = null;
		}
		
		if (Physics.Raycast (ray, out hitChecker) && hitChecker.transform.name == "Main") {
			
		}
	}

	/// <summary>
	/// Waits 0.3 s, longer than the 0.25 s snap tween, so the tile's final position is read. The
	/// message uses exactly the field order and invariant-culture format that Update parses.
	/// </summary>
	IEnumerator SendNewMove(string TID, int TPN, Transform TCT, Transform PP1, Transform PP2){
		yield return new WaitForSeconds(.3f);

		// Positions subtract chainOffset so the receiver can add its own offset back.
		string msg = TID+"#"+(TCT.position.x-chainOffset.x).ToString(CultureInfo.InvariantCulture)+","+TCT.position.y.ToString(CultureInfo.InvariantCulture)+","+(TCT.position.z-chainOffset.z).ToString(CultureInfo.InvariantCulture)+"#"+TCT.eulerAngles.x.ToString(CultureInfo.InvariantCulture)+","+TCT.eulerAngles.y.ToString(CultureInfo.InvariantCulture)+","+TCT.eulerAngles.z.ToString(CultureInfo.InvariantCulture);
		msg += "#"+(PP1.position.x-chainOffset.x).ToString(CultureInfo.InvariantCulture)+","+PP1.position.y.ToString(CultureInfo.InvariantCulture)+","+(PP1.position.z-chainOffset.z).ToString(CultureInfo.InvariantCulture)+"#"+PP1.eulerAngles.x.ToString(CultureInfo.InvariantCulture)+","+PP1.eulerAngles.y.ToString(CultureInfo.InvariantCulture)+","+PP1.eulerAngles.z.ToString(CultureInfo.InvariantCulture);
		msg += "#"+(PP2.position.x-chainOffset.x).ToString(CultureInfo.InvariantCulture)+","+PP2.position.y.ToString(CultureInfo.InvariantCulture)+","+(PP2.position.z-chainOffset.z).ToString(CultureInfo.InvariantCulture)+"#"+PP2.eulerAngles.x.ToString(CultureInfo.InvariantCulture)+","+PP2.eulerAngles.y.ToString(CultureInfo.InvariantCulture)+","+PP2.eulerAngles.z.ToString(CultureInfo.InvariantCulture);
		msg += "#"+pipPlacer_1.GetComponent<PlacerInfo>().pipData+"#"+pipPlacer_2.GetComponent<PlacerInfo>().pipData+"#"+TPN;


		onlineMngr.SendMove(msg);
	}

	
	/// <summary>
	/// Tweens every tile in the current seat's rack to local z 180 when flipTiles is set and to 0
	/// otherwise, over 0.2 s.
	/// </summary>
	public void  FlipCurrentPlayerTiles (){
		float flipValue = 0;
		if(flipTiles){ flipValue = 180;}
		
		foreach(Transform item in transform.Find("Player "+(currentPlayer+1)).GetChild(0)) {
			iTween.RotateTo( item.gameObject , iTween.Hash("z", flipValue, "islocal", true, "time", 0.2f));
		}	
	}
	
	/// <summary>
	/// canAdd ends true only if no tile in mainPlayer's rack matches either open end, and the scan
	/// returns at the first match. Example: ends 2 and 5 with a rack of 1|3 and 4|6 gives canAdd
	/// true, and for seat 0 the list [2, 5] is recorded.
	/// </summary>
	public void  CheckPips (){
		GameInfo auxGI = Camera.main.GetComponent<GameInfo>();
		PlacerInfo pM1 = pipPlacer_1.GetComponent<PlacerInfo>();
		PlacerInfo pM2 = pipPlacer_2.GetComponent<PlacerInfo>();
		
		canAdd = true;

		foreach(Transform item in auxGI.mainPlayer.GetChild(0)) {
			TileInfo itemInfo = item.GetComponent<TileInfo>();
			
			if(itemInfo.upperValue == pM1.pipData || itemInfo.lowerValue == pM1.pipData)
			{
				canAdd = false;
				return;
			}
			if(itemInfo.upperValue == pM2.pipData || itemInfo.lowerValue == pM2.pipData)
			{
				canAdd = false;
				return;
			}
		}

		if(currentPlayer == 0)
		{
			playersMissingTiles[currentPlayer] = new List<int>();
			playersMissingTiles[currentPlayer].Add(pM1.pipData);
			playersMissingTiles[currentPlayer].Add(pM2.pipData);
		}
	}
	
	/// <summary>
	/// pairs true opens only the "Main" collider, which a double's crosswise spot uses. False opens
	/// every collider child except "Main". Children without a Collider are left alone.
	/// </summary>
	public void  PlacerEnabler ( Transform placerParent ,   bool pairs  ){
		foreach (Transform item in placerParent) {
			if(item.GetComponent<Collider>()){
				if(pairs)
				{
					if(item.name == "Main")
					{
						item.GetComponent<Collider>().enabled = true;
					}else{
						item.GetComponent<Collider>().enabled = false;
					}
				}else
				{
					if(item.name == "Main")
					{
						item.GetComponent<Collider>().enabled = false;
					}else{
						item.GetComponent<Collider>().enabled = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Clockwise order counts seats down and the other order counts up, wrapping at both ends.
	/// Example with 4 seats: clockwise from 0 goes to 3; the other order from 3 goes to 0.
	/// </summary>
	public void  NextPlayer (){
		GameInfo auxGI = Camera.main.GetComponent<GameInfo>();
		
		if(GUISettingss.isOrderClockwise){
			currentPlayer--;
			if(currentPlayer < 0){
				currentPlayer = auxGI.numberOfPlayers-1;
			}
		}else{
			currentPlayer++;
			if(currentPlayer >= auxGI.numberOfPlayers){
				currentPlayer = 0;
			}
		}
			

		auxGI.mainPlayer = transform.Find( "Player "+(currentPlayer+1));

		// Online, the turn passes straight on and input is unblocked. The remote seat's move
		// arrives through OnlineManager.newMove, not the AI.
		if(GUISettingss.onlinemode){
			if(currentPlayer == 0){
				GetComponent<AudioSource>().clip = yourTurn;
				GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
				GetComponent<AudioSource>().Play();
			}
			ChangeOtherPlayersMaterials();
			CheckPips();
			passAndPlayWait = false;
		}else{
			// A human seat gets its turn sound, and StopAI clears isAI and passAndPlayWait after
			// 0.5 s. Any other seat starts the AI coroutine.
			if(currentPlayer == 0 || GUISettingss.players[currentPlayer])
			{
				StartCoroutine(StopAI());

				if(GUISettingss.passAndPlay){
					GetComponent<AudioSource>().clip = passAndPlayTurns[currentPlayer];
				}else{
					GetComponent<AudioSource>().clip = yourTurn;
				}
				GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
				GetComponent<AudioSource>().Play();
				ChangeOtherPlayersMaterials();
				CheckPips();
			}else{
				isAI = true;
				StartCoroutine(AI());
				ChangeOtherPlayersMaterials();
			}
		}


	}

	/// <summary>
	/// Tints the first three materials of each rack tile: grey 0.5 for other seats and white for
	/// the current seat. Every tile renderer therefore needs at least three materials.
	/// </summary>
	void ChangeOtherPlayersMaterials(){
		for(int i = 0; i < GI.numberOfPlayers; i++)
		{
			if(i != currentPlayer)
			{
				for(int j = 0; j < transform.Find("Player "+(i+1)).GetChild(0).childCount; j++){
					transform.Find("Player "+(i+1)).GetChild(0).GetChild(j).GetComponent<Renderer>().materials[0].SetColor("_Color", new Color(.5f,.5f,.5f,1));
					transform.Find("Player "+(i+1)).GetChild(0).GetChild(j).GetComponent<Renderer>().materials[1].SetColor("_Color", new Color(.5f,.5f,.5f,1));
					transform.Find("Player "+(i+1)).GetChild(0).GetChild(j).GetComponent<Renderer>().materials[2].SetColor("_Color", new Color(.5f,.5f,.5f,1));
				}
			}else{
				for(int j = 0; j < transform.Find("Player "+(i+1)).GetChild(0).childCount; j++){
					transform.Find("Player "+(i+1)).GetChild(0).GetChild(j).GetComponent<Renderer>().materials[0].SetColor("_Color", Color.white);
					transform.Find("Player "+(i+1)).GetChild(0).GetChild(j).GetComponent<Renderer>().materials[1].SetColor("_Color", Color.white);
					transform.Find("Player "+(i+1)).GetChild(0).GetChild(j).GetComponent<Renderer>().materials[2].SetColor("_Color", Color.white);
				}
			}
		}
	}
	/// <summary>
	/// Waits AIWaitTime and then plays, unless the game ended meanwhile.
	/// </summary>
	private IEnumerator AI (){
		yield return new WaitForSeconds(AIWaitTime);

		if(!GI.endGame)
		{
			AICheck();
		}
	}

	/// <summary>
	/// Chooses and places one tile, then ends the turn. Without a pending opening tile it places
	/// humanTile when a human double-clicked, or else picks by difficulty (0 random, 1 highest pip
	/// sum, 2 doubles first and then blocking the next seat). When nothing fits it draws from the
	/// bag. With an opening tile pending it plays that tile at "First".
	/// </summary>
	private void AICheck(){

		bool usePip1 = false;
		int pip1Id = 0, pip2Id = 0, upper, lower, maxScore = 0;
		
		List<Transform> pip1Tiles = new List<Transform>();
		List<Transform> pip2Tiles = new List<Transform>();
		
		Transform bestDouble1 = null;
		Transform bestDouble2 = null;
		Transform chosenTile = null;



		if(firstTile == null)
		{
			if( humanTile == null){
				
				// Collects the tiles that fit each end. bestDouble1 and bestDouble2 end up as the
				// last fitting double in rack order.
				foreach(Transform item in transform.Find("Player "+(currentPlayer+1)).GetChild(0)) {
					if(item.GetComponent<TileInfo>().upperValue == pipPlacer_1.GetComponent<PlacerInfo>().pipData || item.GetComponent<TileInfo>().lowerValue == pipPlacer_1.GetComponent<PlacerInfo>().pipData)
					{
						pip1Tiles.Add(item);
						if(item.GetComponent<TileInfo>().upperValue == item.GetComponent<TileInfo>().lowerValue)
						{
							bestDouble1 = item;
						}
					}
				}

				foreach(Transform item in transform.Find("Player "+(currentPlayer+1)).GetChild(0)) {
					if(item.GetComponent<TileInfo>().upperValue == pipPlacer_2.GetComponent<PlacerInfo>().pipData || item.GetComponent<TileInfo>().lowerValue == pipPlacer_2.GetComponent<PlacerInfo>().pipData)
					{
						pip2Tiles.Add(item);
						if(item.GetComponent<TileInfo>().upperValue == item.GetComponent<TileInfo>().lowerValue)
						{
							bestDouble2 = item;
						}
					}
				}
				
				// Picks the highest pip sum on each side. Ties keep the earliest index, and the
				// index stays 0 if every sum is 0.
				for(int i = 0; i < pip1Tiles.Count; i++)
				{
					upper = pip1Tiles[i].GetComponent<TileInfo>().upperValue;
					lower = pip1Tiles[i].GetComponent<TileInfo>().lowerValue;
					if((upper+lower) > maxScore)
					{
						maxScore = upper+lower;
						pip1Id = i;
					}
				}
				
				maxScore = 0;
				
				for(int i = 0; i < pip2Tiles.Count; i++)
				{
					upper = pip2Tiles[i].GetComponent<TileInfo>().upperValue;
					lower = pip2Tiles[i].GetComponent<TileInfo>().lowerValue;
					if((upper+lower) > maxScore)
					{
						maxScore = upper+lower;
						pip2Id = i;
					}
				}

				if(pip1Tiles.Count > 0 && pip2Tiles.Count > 0){
					int _upper =0, _lower = 0;

					upper = pip1Tiles[pip1Id].GetComponent<TileInfo>().upperValue;
					lower =pip1Tiles[pip1Id].GetComponent<TileInfo>().lowerValue;

					_upper = pip2Tiles[pip2Id].GetComponent<TileInfo>().upperValue;
					_lower =pip2Tiles[pip2Id].GetComponent<TileInfo>().lowerValue;

					// Easy: a coin flip picks the end, then a random fitting tile on that side.
					if(GUISettingss.selDifficulty == 0){
						//random
						if(Random.Range(0, 2) == 0){
							chosenTile = pip1Tiles[Random.Range(0,pip1Tiles.Count)];
							usePip1 = true;
						}else{
							chosenTile = pip2Tiles[Random.Range(0,pip2Tiles.Count)];
							usePip1 = false;
						}
					}else if(GUISettingss.selDifficulty == 1 || GUISettingss.selDifficulty == 2){
						if(upper + lower > _upper + _lower){
							chosenTile = pip1Tiles[pip1Id];
							usePip1 = true;
						}else{
							chosenTile = pip2Tiles[pip2Id];
							usePip1 = false;
						}

						// Hard prefers a double, the higher one when both ends have one (ties go
						// to placer 2). The next seat's missing pips can then override that
						// choice. mpOffset -1 for clockwise matches the direction NextPlayer
						// moves.
						if(GUISettingss.selDifficulty == 2){
							int mpOffset = -1, playerToCheck = 0;

							if(!GUISettingss.isOrderClockwise){
								mpOffset = 1;
							}

							if(bestDouble1 != null && bestDouble2 != null){
								if(bestDouble1.GetComponent<TileInfo>().upperValue > bestDouble2.GetComponent<TileInfo>().upperValue)
								{
									chosenTile = bestDouble1;
									usePip1 = true;
								}else{
									chosenTile = bestDouble2;
									usePip1 = false;
								}
							}else if(bestDouble1 != null || bestDouble2 != null)
							{
								if(bestDouble1 != null)
								{
									chosenTile = bestDouble1;
									usePip1 = true;
								}else{

									chosenTile = bestDouble2;
									usePip1 = false;
								}
							}
							// Wraps the neighbour index. Example: 4 seats, clockwise, seat 0
							// checks seat 3.
							playerToCheck = currentPlayer+mpOffset;

							if(playerToCheck == GI.numberOfPlayers)
							{
								playerToCheck = 0;
							}
							
							if(playerToCheck < 0)
							{
								playerToCheck = GI.numberOfPlayers - 1;
							}

							// If the next seat recorded missing pips, the last fitting tile whose
							// upper value is one of them wins. The placer 2 list is scanned
							// second, so its match overrides one from placer 1.
							if(playersMissingTiles[playerToCheck].Count > 0)
							{
								for(int i = 0; i < pip1Tiles.Count; i++)
								{
									TileInfo aTInfo = pip1Tiles[i].GetComponent<TileInfo>();
									if(aTInfo.upperValue == playersMissingTiles[playerToCheck][0] || aTInfo.upperValue == playersMissingTiles[playerToCheck][1])
									{
										chosenTile = aTInfo.transform;
										usePip1 = true;
									}
								}
								
								for(int i = 0; i < pip2Tiles.Count; i++)
								{
									TileInfo aTInfo = pip2Tiles[i].GetComponent<TileInfo>();
									if(aTInfo.upperValue == playersMissingTiles[playerToCheck][0] || aTInfo.upperValue == playersMissingTiles[playerToCheck][1])
									{
										chosenTile = aTInfo.transform;
										usePip1 = false;
									}
								}
							}
						}
					}
				}else if(pip1Tiles.Count > 0 || pip2Tiles.Count > 0)
				{
					// Only one end fits, so that side is used, by random pick (easy) or highest
					// sum. Hard swaps in that side's double if it has one.
					if(GUISettingss.selDifficulty == 0){
						if(pip1Tiles.Count == 0){
							chosenTile = pip2Tiles[Random.Range(0,pip2Tiles.Count)];
							usePip1 = false;
						}else{
							chosenTile = pip1Tiles[Random.Range(0,pip1Tiles.Count)];
							usePip1 = true;
						}
					}else if(GUISettingss.selDifficulty == 1 || GUISettingss.selDifficulty == 2){
						if(pip1Tiles.Count == 0){
							chosenTile = pip2Tiles[pip2Id];
							usePip1 = false;

							if(GUISettingss.selDifficulty == 2 && bestDouble2 != null)
							{
								chosenTile = bestDouble2;
							}
						}else{
							chosenTile = pip1Tiles[pip1Id];
							usePip1 = true;

							if(GUISettingss.selDifficulty == 2 && bestDouble1 != null)
							{
								chosenTile = bestDouble1;
							}
						}
					}
				}else{
					// No tile fits: draws a random bag index and records this seat's two open pips
					// as missing. drew is true only if the bag had tiles before the draw.
					AddTile aTile = transform.Find("Add Tile").GetComponent<AddTile>();

					canAdd = true;
					int rndIndex = Random.Range(0, GI.tileBag.Count);
					bool drew = GI.tileBag.Count > 0;
					aTile.Add(rndIndex);

					playersMissingTiles[currentPlayer] = new List<int>();
					playersMissingTiles[currentPlayer].Add(pipPlacer_1.GetComponent<PlacerInfo>().pipData);
					playersMissingTiles[currentPlayer].Add(pipPlacer_2.GetComponent<PlacerInfo>().pipData);

					// A draw that empties the bag with keepStealing on moves currentPlayer one
					// seat in the direction opposite to NextPlayer. Then every rack is checked,
					// and the normal end-of-turn steps are skipped.
					if(GI.tileBag.Count == 0){
						if(keepStealing && drew){
							if(GUISettingss.isOrderClockwise)
							{
								currentPlayer++;
								if(currentPlayer >= GI.numberOfPlayers){
									currentPlayer = 0;
								}
							}
							else
							{
								currentPlayer--;
								if(currentPlayer < 0){
									currentPlayer = GI.numberOfPlayers-1;
								}
							}
						}
						aTile.CheckAllPlayersRack();
						return;
					}else if(keepStealing && GI.tileBag.Count > 0)
					{
						GI.TempMainPlayerArrange();
						GI.CheckPlayersRack();
						StartCoroutine(AI());
						return;
					}
				}
			}else
			{
				// humanTile fits at least one end, because the double-click check required it.
				// When it fits both ends a coin flip picks the end.
				chosenTile = humanTile;
				bool fitsPip1 = chosenTile.GetComponent<TileInfo>().upperValue == pipPlacer_1.GetComponent<PlacerInfo>().pipData || chosenTile.GetComponent<TileInfo>().lowerValue == pipPlacer_1.GetComponent<PlacerInfo>().pipData;
				bool fitsPip2 = chosenTile.GetComponent<TileInfo>().upperValue == pipPlacer_2.GetComponent<PlacerInfo>().pipData || chosenTile.GetComponent<TileInfo>().lowerValue == pipPlacer_2.GetComponent<PlacerInfo>().pipData;

				if(fitsPip1 && fitsPip2)
				{
					if(Random.Range(0,2) == 0)
					{
						usePip1 = true;
					}else{
						usePip1 = false;
					}
				}else if(fitsPip1)
				{
					usePip1 = true;
				}else
				{
					usePip1 = false;
				}
			}
				
			if(chosenTile != null)//el place tile
			{
				Transform helperPlacer = null;
				TileInfo hTInfo = chosenTile.GetComponent<TileInfo>();
				
				if(usePip1)
				{
					helperPlacer = AIAvailiablePipPlacer(pipPlacer_1, chosenTile.GetComponent<TileInfo>());
				}else
				{
					helperPlacer = AIAvailiablePipPlacer(pipPlacer_2, chosenTile.GetComponent<TileInfo>());
				}
					
				// Doubles always go to the "Up" spot, overriding the random spot chosen above, and
				// sit 2.5 units back from it. When the tween ends it calls AITilePlace by name on
				// this object.
				if(hTInfo.upperValue == hTInfo.lowerValue)
				{
					if(usePip1)
					{
						helperPlacer = pipPlacer_1.Find("Up");
					}else
					{
						helperPlacer = pipPlacer_2.Find("Up");
					}
				}

				if(hTInfo.upperValue == hTInfo.lowerValue){
					Vector3 place = helperPlacer.position;
					place -= helperPlacer.transform.forward*2.5f;
					iTween.MoveTo(chosenTile.gameObject, iTween.Hash("position", place, "oncomplete", "AITilePlace", "oncompleteparams", chosenTile.gameObject, "oncompletetarget", gameObject, "time", 0.25f));
				}else{
					iTween.MoveTo(chosenTile.gameObject, iTween.Hash("position", helperPlacer.position, "oncomplete", "AITilePlace", "oncompleteparams", chosenTile.gameObject, "oncompletetarget", gameObject, "time", 0.25f));
				}
				chosenTile.eulerAngles = helperPlacer.eulerAngles;
				// Same pip rule as a human drop: matching the upper half leaves the lower as the
				// open end and turns the tile 180.
				if(hTInfo.upperValue == helperPlacer.parent.GetComponent<PlacerInfo>().pipData)
				{
					helperPlacer.parent.GetComponent<PlacerInfo>().pipData = hTInfo.lowerValue;
					chosenTile.eulerAngles += new Vector3(0,180,0);
				}else
				{
					helperPlacer.parent.GetComponent<PlacerInfo>().pipData = hTInfo.upperValue;
				}
				
				PlacerEnabler(helperPlacer.parent, false);
				
				// A double resets pipData to its own value, reopens "Main" and turns an extra 90
				// to lie crosswise.
				if(hTInfo.upperValue == hTInfo.lowerValue)
				{
					helperPlacer.parent.GetComponent<PlacerInfo>().pipData = hTInfo.upperValue;
					PlacerEnabler(helperPlacer.parent, true);
					chosenTile.eulerAngles += new Vector3(0,90,0);
				}
				
				// The placer moves to the spot just used, ready for the next tile at this end.
				helperPlacer.parent.position = helperPlacer.position;
				helperPlacer.parent.eulerAngles = helperPlacer.eulerAngles;
				
				chosenTile.parent = board;

				if(helperPlacer.parent.name == "Tile Placer 1")
				{
					GameInfo.chainList.Insert(0, chosenTile.gameObject);
					if(secondMove)
					{
						if(helperPlacer.name == "LeftSide")//cuando el first replacer es de arriba
						{
							pipPlacer_2.Find("RightSide").GetComponent<Collider>().enabled = false;
						}else if(helperPlacer.name == "RightSide")
						{
							pipPlacer_2.Find("LeftSide").GetComponent<Collider>().enabled = false;
						}
						
						secondMove = false;
					}
				}else
				{
					GameInfo.chainList.Add(chosenTile.gameObject);
					if(secondMove)
					{
						if(helperPlacer.name == "LeftSide")//cuando el second replacer es de arriba
						{
							pipPlacer_1.Find("RightSide").GetComponent<Collider>().enabled = false;
						}else if(helperPlacer.name == "RightSide")
						{
							pipPlacer_1.Find("LeftSide").GetComponent<Collider>().enabled = false;
						}
						
						secondMove = false;
					}
				}

				if(helperPlacer.name == "LeftUp")
				{
					helperPlacer.parent.Find("LeftSide").GetComponent<Collider>().enabled = false;
					helperPlacer.parent.Find("RightSide").GetComponent<Collider>().enabled = true;
				}else if(helperPlacer.name == "RightUp")
				{
					helperPlacer.parent.Find("LeftSide").GetComponent<Collider>().enabled = true;
					helperPlacer.parent.Find("RightSide").GetComponent<Collider>().enabled = false;
				}
				
				chosenTile.GetComponent<AudioSource>().clip = hTInfo.placedAudio;
				chosenTile.GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
				chosenTile.GetComponent<AudioSource>().Play();
				
				hTInfo.isPlaced = true;
				chosenTile.GetComponent<Renderer>().castShadows = true;
				
				// The seat played, so its missing-pip record is cleared.
				playersMissingTiles[currentPlayer].Clear();

				// Copies the preset collider states from the spot's first child, as in the human
				// drop path.
				if(helperPlacer.name != "Main" && hTInfo.upperValue != hTInfo.lowerValue)
				{
					
					foreach(Transform item in helperPlacer.parent)
					{
						if(item.GetComponent<Collider>() && item.name != "Main" && item.name != "UpAux")
						{
							foreach(Transform _itm in helperPlacer.GetChild(0))
							{
								if(item.name == _itm.name)
								{
									item.GetComponent<Collider>().enabled = _itm.GetComponent<Collider>().enabled;
								}
							}
						}
					}
				}

				AddTile nTile = transform.Find("Add Tile").GetComponent<AddTile>();
				nTile.ChecPipsInBag();

				StartCoroutine(helperPlacer.parent.GetComponent<PlacerInfo>().CheckPlacers(false, chosenTile.gameObject, .5f));
				StartCoroutine(helperPlacer.parent.GetComponent<PlacerInfo>().CheckAdjacentTiles());

				// Online placements are relayed with the placer number, just like human drops.
				if(GUISettingss.onlinemode){
					int tPN = 0;
					if(helperPlacer.parent.name == "Tile Placer 1"){
						tPN = 1;
					}
					if(helperPlacer.parent.name == "Tile Placer 2"){
						tPN = 2;
					}
					StartCoroutine(SendNewMove(hTInfo.id, tPN, chosenTile, pipPlacer_1, pipPlacer_2));
				}
			}
		}else{

			//primer tile
			Transform placerPos = GameObject.Find("First").transform;
			
			pipPlacer_2.parent = currentTile;
			pipPlacer_1.parent = currentTile;
			
			iTween.MoveTo(firstTile.gameObject, iTween.Hash("position", placerPos.position, "oncomplete","AITilePlace", "oncompleteparams", firstTile.gameObject, "oncompletetarget", gameObject, "time", 0.25f));
			firstTile.transform.eulerAngles = placerPos.eulerAngles;
			
			pipPlacer_1.GetComponent<PlacerInfo>().pipData = firstTile.GetComponent<TileInfo>().upperValue;
			pipPlacer_2.GetComponent<PlacerInfo>().pipData = firstTile.GetComponent<TileInfo>().lowerValue;
			
			pipPlacer_1.position = placerPos.transform.position;
			pipPlacer_1.eulerAngles = firstTile.transform.eulerAngles;
			pipPlacer_2.position = placerPos.transform.position;
			pipPlacer_2.eulerAngles = firstTile.transform.eulerAngles;
			
			if(firstTile.GetComponent<TileInfo>().upperValue == firstTile.GetComponent<TileInfo>().lowerValue)
			{
				pipPlacer_1.eulerAngles += new Vector3(0, -90, 0);
				pipPlacer_1.position += pipPlacer_1.forward*2.5f;
				pipPlacer_2.eulerAngles += new Vector3(0, 90, 0);
				pipPlacer_2.position += pipPlacer_2.forward*2.5f;
				
				
				PlacerEnabler(pipPlacer_1, true);
				PlacerEnabler(pipPlacer_2, true);
			}else
			{
				pipPlacer_2.eulerAngles += new Vector3(0, 180, 0);
				PlacerEnabler(pipPlacer_1, false);
				PlacerEnabler(pipPlacer_2, false);
			}
			
			GameInfo.chainList.Add(firstTile);
			firstTile.transform.parent = board;
			
			Destroy(placerPos.gameObject);
			
			firstTile.GetComponent<AudioSource>().clip = firstTile.GetComponent<TileInfo>().placedAudio;
			firstTile.GetComponent<AudioSource>().volume = GUISettingss.volumeFX;
			firstTile.GetComponent<AudioSource>().pitch = Random.Range(.9f, 1.2f);
			firstTile.GetComponent<AudioSource>().Play();
			firstTile.GetComponent<TileInfo>().isPlaced = true;
			firstTile.GetComponent<Renderer>().castShadows = true;

			// The placer number 0 marks the opening tile in the online message.
			if(GUISettingss.onlinemode){
				StartCoroutine(SendNewMove(firstTile.GetComponent<TileInfo>().id, 0, firstTile.transform, pipPlacer_1, pipPlacer_2));
			}

			// Clearing firstTile ends the opening phase, and secondMove arms the collider rule for
			// the next tile.
			firstTile = null;
			secondMove = true;
			
			pipPlacer_2.parent = board;
			pipPlacer_1.parent = board;
		}
		
		// End-of-turn steps for every AICheck path that did not return early. NextPlayer re-runs
		// CheckPips for human and online seats.
		GI.TempMainPlayerArrange();
		GI.CheckPlayersRack();
		if(!GI.endGame && !AddTile.isBagEmpty)
		{
			NextPlayer();
		}
		if(!GI.endGame && AddTile.isBagEmpty)
		{
			AddTile eTile = transform.Find("Add Tile").GetComponent<AddTile>();
			eTile.CheckAllPlayersRack();
		}
	}
	
	/// <summary>
	/// Returns a random enabled collider child of the placer other than "UpAux". For a double, "Up"
	/// is enabled first, so it is always a candidate. If nothing is enabled, "Up" is enabled and
	/// returned. Example: with only "LeftSide" and "Main" enabled, each has a one-in-two chance.
	/// </summary>
	Transform AIAvailiablePipPlacer (Transform pipPlacer, TileInfo highestTileInfo){
		List<Transform> tilePlacer = new List<Transform>();
		
		if(highestTileInfo.upperValue == highestTileInfo.lowerValue)
		{
			pipPlacer.Find("Up").GetComponent<Collider>().enabled = true;
		}
		
		foreach(Transform item in pipPlacer){
			if(item.GetComponent<Collider>() && item.name != "UpAux" && item.GetComponent<Collider>().enabled)
			{
				tilePlacer.Add(item);
			}
		}
		
		if(tilePlacer.Count == 0)
		{
			tilePlacer.Add(pipPlacer.Find("Up"));
			pipPlacer.Find("Up").GetComponent<Collider>().enabled = true;
		}

		if(tilePlacer != null)
			return tilePlacer[Random.Range(0, tilePlacer.Count)];
		else return null;
	}

	/// <summary>
	/// Waits 0.3 s so the 0.25 s snap tween has finished, then saves the chain and racks. Once the
	/// game has ended it also empties GUISettingss.gameChain.
	/// </summary>
	IEnumerator SaveAuxiliar(){
		yield return new WaitForSeconds(.3f);
		GI.SaveChainAndRacks();
		if(GI.endGame)
		{
			GUISettingss.gameChain = string.Empty;
		}
	}

	/// <summary>
	/// iTween oncomplete target. Layer 0 lets the chain-drag raycast hit the tile the AI just
	/// placed.
	/// </summary>
	void  AITilePlace ( GameObject aiTile  ){
		aiTile.layer = 0;
	}

	/// <summary>
	/// Re-enables mouse input 0.5 s after a human turn begins.
	/// </summary>
	IEnumerator StopAI (){
		yield return new WaitForSeconds(.5f);
		isAI = false;
		passAndPlayWait = false;
	}
}
