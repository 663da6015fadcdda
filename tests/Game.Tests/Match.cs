/*
 * Base class for the game tests. Start resets the static GUISettingss fields, fixes the screen at
 * 1280x720, sets the invariant culture, and starts the host with "seed=1" followed by the test's
 * own settings. The helpers turn world positions into screen coordinates for the host's text
 * commands, which Run passes to Program.Execute. Because every test rewrites the same static
 * settings, parallel runs are switched off.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts a match through the host as README's start command does, with settings reset first.</summary>
public abstract class Match
{
	/// <summary>
	/// Both are looked up on each access, so they follow whichever scene the camera is in now.
	/// </summary>
	protected GameInfo GI => Camera.main.GetComponent<GameInfo>();
	protected PlayerContoller PC => Camera.main.GetComponent<PlayerContoller>();

	protected void Start(params string[] settings)
	{
		GUISettingss.gameChain = string.Empty;
		GUISettingss.onlinemode = GUISettingss.passAndPlay = GUISettingss.keepStealing = GUISettingss.isOrderClockwise = false;
		GUISettingss.showInstructions = false;
		GUISettingss.iPlayerCount = 2;
		GUISettingss.iRackCount = 7;
		GUISettingss.iSetType = 0;
		GUISettingss.selDifficulty = 1;
		GUISettingss.players = new[] { true, false, false, false };
		Screen.width = 1280;
		Screen.height = 720;
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		Program.Start(new[] { "seed=1" }.Concat(settings).ToArray());
	}

	protected void Run(params string[] commands)
	{
		foreach (string c in commands)
			Program.Execute(c, System.IO.TextWriter.Null);
	}

	/// <summary>
	/// Seat 0 is the child named "Player 1"; its rack is that child's first child.
	/// </summary>
	protected Transform Rack(int seat) => PC.transform.Find("Player " + (seat + 1)).GetChild(0);

	/// <summary>
	/// Keeps only screen x and y, as the click and drag commands take them.
	/// </summary>
	protected static string At(Vector3 world)
	{
		Vector3 s = Camera.main.WorldToScreenPoint(world);
		return $"{s.x} {s.y}";
	}

	protected void ClickButton(string text)
	{
		GUI.Drawn b = GUI.drawn.First(d => d.kind == "button" && d.text == text);
		// GUI rects count y from the top while clicks count from the bottom: a rect at y 300 with
		// height 40 is clicked at 720 - 300 - 20 = 400.
		Run($"click {b.rect.x + b.rect.width / 2} {UnityEngine.Screen.height - b.rect.y - b.rect.height / 2}", "wait 0.5");
	}

	protected void Drag(Transform tile, Transform target) => Run($"drag {At(tile.position)} {Program.DropPoint(target.position)}", "wait 1");

	protected static bool Fits(Transform tile, int pip) => tile.GetComponent<TileInfo>().upperValue == pip || tile.GetComponent<TileInfo>().lowerValue == pip;

	/// <summary>
	/// Any end other than 1 reads pipPlacer_2.
	/// </summary>
	protected int Pip(int end) => (end == 1 ? PC.pipPlacer_1 : PC.pipPlacer_2).GetComponent<PlacerInfo>().pipData;

	/// <summary>
	/// Skips "UpAux"; First throws when no anchor has an enabled collider.
	/// </summary>
	protected static Transform OpenAnchor(Transform placer) =>
		placer.Cast<Transform>().First(a => a.GetComponent<Collider>().enabled && a.name != "UpAux");

	protected Transform Fitting(int seat, bool fits) =>
		Rack(seat).Cast<Transform>().FirstOrDefault(t => (Fits(t, Pip(1)) || Fits(t, Pip(2))) == fits);

	protected static int Sum(Transform t) => t.GetComponent<TileInfo>().upperValue + t.GetComponent<TileInfo>().lowerValue;

	protected void SetPips(int pip1, int pip2)
	{
		PC.pipPlacer_1.GetComponent<PlacerInfo>().pipData = pip1;
		PC.pipPlacer_2.GetComponent<PlacerInfo>().pipData = pip2;
	}

	/// <summary>Moves the tile with these pips from the bag or another rack into a seat's rack.</summary>
	protected Transform Give(int seat, int upper, int lower)
	{
		// Searches the bag first, then every player's rack. The id is the two pips joined in the
		// given order, so Give(0, 5, 6) looks for "56".
		Transform tile = GI.tileBag.Select(g => g.transform).Concat(Enumerable.Range(0, GI.playersList.Count).SelectMany(s => Rack(s).Cast<Transform>()))
			.First(t => t.GetComponent<TileInfo>().id == "" + upper + lower);
		GI.tileBag.Remove(tile.gameObject);
		tile.parent = Rack(seat);
		// childCount already includes this tile: with one tile x is -21, and each later tile sits
		// 7 further along.
		tile.localPosition = new Vector3(7 * Rack(seat).childCount - 28, 0.5f, 0);
		tile.localEulerAngles = Vector3.zero;
		tile.GetComponent<TileInfo>().playerOwner = seat;
		return tile;
	}

	/// <summary>Plays until it is the human's turn with the opening tile laid.</summary>
	protected void UntilHumanTurn()
	{
		// Stops after 20 rounds at most, or once seat 0 is a non-AI player with no opening tile
		// left to lay.
		for (int i = 0; i < 20 && (PC.currentPlayer != 0 || PC.isAI || PC.firstTile != null); i++)
		{
			if (PC.firstTile != null && PC.currentPlayer == 0)
				Drag(PC.firstTile.transform, GameObject.Find("First").transform);
			Run("wait 1");
		}
	}
}
