/*
 * Builds the Game scene's objects in code and registers the builders so that Engine.Load finds
 * them by name. BuildGame puts GameInfo, PlayerContoller, OnlineManager and the audio sources on a
 * camera that looks straight down. It lays out the table and a board that holds two tile placers
 * and the first-tile spot. It also turns the tile, player and circuit checker hierarchies into
 * prefabs. Placer gives each placer the anchors in Layout, each with its collider off, and adds a
 * look-ahead set under the side and up anchors.
 */
using System.Linq;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Builds in code what Unity would load from the Game and Settings scenes, with blank placeholder art.
	/// </summary>
	public static class Scenes
	{
		/// <summary>
		/// These anchors get a look-ahead set, and they are the only anchors such a set contains;
		/// Main and UpAux are left out.
		/// </summary>
		public static readonly string[] Anchors = { "Up", "LeftSide", "RightSide", "LeftUp", "RightUp" };

		public static void Register()
		{
			Engine.scenes["Game"] = BuildGame;
			// Settings builds nothing, so it has no camera and Show prints no game state there.
			Engine.scenes["Settings"] = () => { };
		}

		/// <summary>
		/// The parent is set first so that position and yaw are taken in its frame; pitch and roll
		/// stay 0.
		/// </summary>
		static GameObject Make(string name, Transform parent = null, Vector3 position = default, float yaw = 0)
		{
			GameObject g = new GameObject(name);
			g.transform.parent = parent;
			g.transform.localPosition = position;
			g.transform.localEulerAngles = new Vector3(0, yaw, 0);
			return g;
		}

		static BoxCollider Box(GameObject g, Vector3 size, Vector3 center = default)
		{
			BoxCollider c = g.AddComponent<BoxCollider>();
			c.size = size;
			c.center = center;
			return c;
		}

		/// <summary>
		/// Makes seven materials, named name 0 to name 6; the tile keeps the first three.
		/// </summary>
		static Material[] Set(string name) => Enumerable.Range(0, 7).Select(i => new Material(name + " " + i)).ToArray();
		static AudioClip Clip(string name) => new AudioClip(name);

		// An anchor of a placer: where the next tile goes, as (name, position, yaw) in the placer's frame.
		static readonly (string name, Vector3 pos, float yaw)[] Layout =
		{
			("Main", new Vector3(0, 0, 5), 0), ("Up", new Vector3(0, 0, 10), 0), ("UpAux", new Vector3(0, -0.5f, 10), 0),
			("RightSide", new Vector3(7.5f, 0, 2.5f), 90), ("LeftSide", new Vector3(-7.5f, 0, 2.5f), -90),
			("RightUp", new Vector3(2.5f, 0, 7.5f), 90), ("LeftUp", new Vector3(-2.5f, 0, 7.5f), -90),
		};

		static Transform Placer(string name, Transform board, GameObject checker)
		{
			GameObject placer = Make(name, board);
			PlacerInfo info = placer.AddComponent<PlacerInfo>();
			info.circuitChecher = checker;
			foreach (var (anchor, pos, yaw) in Layout)
			{
				GameObject a = Make(anchor, placer.transform, pos, yaw);
				// Main is untagged and every other anchor is tagged Other; UpAux gets a flat 8x1x3
				// box half a unit below Up.
				a.tag = anchor == "Main" ? "Untagged" : "Other";
				Box(a, anchor == "UpAux" ? new Vector3(8, 1, 3) : new Vector3(3, 2, 3)).enabled = false;
				if (!Anchors.Contains(anchor))
					continue;
				// Child 0 looks ahead: the anchors the placer would have once it moves here.
				GameObject next = Make("Next", a.transform);
				// Each of the five side and up anchors gets five look-ahead anchors, 25 per
				// placer. They sit on layer 2 (Ignore Raycast in Unity), with their colliders on
				// and a gravity-free Rigidbody.
				foreach (var (ahead, p, y) in Layout.Where(l => Anchors.Contains(l.name)))
				{
					GameObject n = Make(ahead, next.transform, p, y);
					n.layer = 2;
					Box(n, new Vector3(3, 2, 3));
					n.AddComponent<Rigidbody>().useGravity = false;
					n.AddComponent<TilePlacerEnabler>();
				}
			}
			// Both placers point at the same checker prefab, and each records its own Up anchor as
			// the checker position.
			info.circuitChecherPosition = placer.transform.Find("Up");
			return placer.transform;
		}

		static void BuildGame()
		{
			// Placed 150 above the origin and pitched 90 degrees, the camera looks straight down;
			// DropPoint uses this position as c.
			GameObject cam = Make("Main Camera", null, new Vector3(0, 150, 0));
			cam.transform.eulerAngles = new Vector3(90, 0, 0);
			cam.tag = "MainCamera";
			Camera camera = cam.AddComponent<Camera>();
			camera.fieldOfView = 75;
			camera.nearClipPlane = 1;
			cam.AddComponent<AudioSource>();
			Make("Camera Audio", cam.transform).AddComponent<AudioSource>();
			OnlineManager online = cam.AddComponent<OnlineManager>();

			GameObject light = Make("Light");
			Light sceneLight = light.AddComponent<Light>();

			GameObject mesa = Make("Mesa");
			// The 240 by 240 box is 2 deep and centred at y -1, so its top is at y 0, the table
			// height DropPoint assumes.
			Box(mesa, new Vector3(240, 2, 240), new Vector3(0, -1, 0));
			mesa.AddComponent<MeshRenderer>();
			GameObject logo = Make("Logo", mesa.transform);
			logo.AddComponent<MeshRenderer>();

			// The board, and with it the placers and the first-tile spot, sits one unit above the
			// table.
			Transform board = Make("Board", null, new Vector3(0, 1, 0)).transform;
			// Prefab takes the object out of the scene, so it runs no scripts and is only copied
			// by Instantiate.
			GameObject checker = Engine.Prefab(new GameObject("Circuit Checker"));
			Transform placer1 = Placer("Tile Placer 1", board, checker);
			Transform placer2 = Placer("Tile Placer 2", board, checker);

			GameObject first = Make("First", board);
			first.AddComponent<PlacerInfo>();
			Box(first, new Vector3(5, 2, 10));
			GameObject firstGuide = Make("First Placer Guide");
			firstGuide.AddComponent<MeshRenderer>().enabled = false;
			GameObject guide = Make("Placer Guide");
			guide.AddComponent<MeshRenderer>().enabled = false;
			GameObject helper = Make("Chain Center Helper");
			Make("Reflection").AddComponent<Mirror>().original = cam.transform;

			GameObject tile = Engine.Prefab(new GameObject("Tile"));
			tile.layer = 8;
			tile.AddComponent<MeshRenderer>().materials = Set("tile").Take(3).ToArray();
			TileInfo tileInfo = tile.AddComponent<TileInfo>();
			tileInfo.placedAudio = Clip("placedAudio");
			tileInfo.slideAudio = Clip("slideAudio");
			tile.AddComponent<AudioSource>();
			Box(tile, new Vector3(5, 1, 10));

			GameObject player = Engine.Prefab(new GameObject("Player"));
			player.tag = "Player";
			Make("Player Rack", player.transform);
			Box(Make("Player Rack Background", player.transform), new Vector3(56, 0.5f, 14), new Vector3(0, -1, 0));

			GameInfo gi = cam.AddComponent<GameInfo>();
			gi.tableSet = Set("table");
			gi.logoSet = Set("logo");
			gi.baseSet = Set("base");
			gi.set_1 = Set("set 1");
			gi.set_2 = Set("set 2");
			gi.set_3 = Set("set 3");
			gi.set_4 = Set("set 4");
			gi.set_5 = Set("set 5");
			gi.z = 100;
			gi.gameBoard = mesa.transform;
			gi.boardLogo = logo.transform;
			gi.tileBagContainer = Make("Tile Bag", null, new Vector3(1000, 0, 1000)).transform;
			gi.chainCenterHelper = helper.transform;
			gi.playerPrefab = player;
			gi.tile = tile;
			gi.introSound = Clip("introSound");
			gi.gameOverSound = Clip("gameOverSound");
			gi.sceneLight = sceneLight;
			gi.skinRest = new GUISkin();
			gi.TitleText = new GUIStyle();
			gi.CustomText = new GUIStyle();
			gi.playerGUIStyle = new GUIStyle();
			gi.playerColors = Enumerable.Range(1, 4).Select(i => new Texture2D("player colour " + i)).ToArray();
			gi.gameGuide = new Texture2D("gameGuide");
			gi.playersTextColor = new[] { Color.white, Color.red, Color.green, Color.white };
			gi.onlineMngr = online;

			// PlayerContoller sits on the camera too, where Show and AddTile fetch it through
			// Camera.main.
			PlayerContoller pc = cam.AddComponent<PlayerContoller>();
			pc.pipPlacer_1 = placer1;
			pc.pipPlacer_2 = placer2;
			pc.firstPlacer = first.transform;
			pc.firstPlacerGuide = firstGuide.transform;
			pc.placerGuide = guide.transform;
			pc.board = board;
			pc.yourTurn = Clip("yourTurn");
			pc.passAndPlayTurns = Enumerable.Range(1, 4).Select(i => Clip("passAndPlayTurns " + i)).ToArray();
			pc.dragTheTile = Clip("dragTheTile");
			pc.tileToPlace = Clip("tileToPlace");
			pc.onlineMngr = online;
		}
	}
}
