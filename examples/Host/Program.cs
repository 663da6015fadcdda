/*
 * Drives the stubbed engine from a console. Start applies name=value arguments and loads the Game
 * scene, then Main passes each line of standard input to Execute until input ends or the line is
 * quit. Execute turns each command into one or more calls of Frame, and each call is one engine
 * frame. Frame stores the pointer in mouse, so up, wait and key reuse the last position. Show
 * reads the game objects, GUI, sounds and scene back as text, with coordinates that click and drag
 * accept as they are.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Does Unity's part: loads the Game scene, runs its frames, feeds the mouse and keys typed on standard input
	/// and shows the screen as text.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			// Set for the current thread and for threads started later, so parsing and formats
			// such as {x:0.0} use '.' on any machine.
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			Start(args);
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
				Execute(line, Console.Out);
		}

		/// <summary>Applies name=value settings and loads the Game scene.</summary>
		public static void Start(params string[] args)
		{
			foreach (string arg in args)
			{
				// The split stops at the first '=', so a value may itself hold '='.
				string[] kv = arg.Split('=', 2);
				if (kv[0] == "seed")
					UnityEngine.Random.InitState(int.Parse(kv[1]));
				else if (kv[0] == "screen")
				{
					Screen.width = int.Parse(kv[1].Split('x')[0]);
					Screen.height = int.Parse(kv[1].Split('x')[1]);
				}
				else if (kv[0] == "server")
					OnlineManager.server = kv[1];
				else
				{
					// Any other name must be a public static field of GUISettingss, or
					// ArgumentException stops the start.
					FieldInfo f = typeof(GUISettingss).GetField(kv[0]) ?? throw new ArgumentException("no setting " + kv[0]);
					// In a bool[] only "1" and "true" count as true, so players=1,0,True gives
					// {true,false,false}; other types go through Convert.ChangeType, as in
					// iRackCount=5.
					f.SetValue(null, f.FieldType == typeof(bool[])
						? kv[1].Split(',').Select(v => v == "1" || v == "true").ToArray()
						: Convert.ChangeType(kv[1], f.FieldType, CultureInfo.InvariantCulture));
				}
			}
			Scenes.Register();
			Engine.Load("Game");
			// This frame runs every behaviour's Start before the first command arrives.
			Frame(0, 0, false);
		}

		static Vector3 mouse;

		static void Frame(float x, float y, bool button, int clicks = 1, KeyCode key = KeyCode.None)
		{
			mouse = new Vector3(x, y, 0);
			Input.Set(mouse, button, clicks, key);
			Engine.Frame();
		}

		public static void Wait(float seconds)
		{
			// The frame count is seconds over deltaTime, rounded, so wait 1 at 1/30 s gives 30
			// frames; the current button state is carried through them.
			for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++)
				Frame(mouse.x, mouse.y, Input.GetMouseButton(0));
		}

		public static void Execute(string line, TextWriter output)
		{
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0)
				return;
			// Words that are not numbers become 0 rather than failing, so click a b clicks at 0 0.
			float[] n = w.Skip(1).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0).ToArray();
			// With too few arguments the switch gets "" and prints the help: drag 1 2 3 has four
			// words, and drag needs 4 arguments.
			int need = w[0] switch { "wait" or "key" => 1, "down" or "move" or "click" or "dclick" => 2, "drag" => 4, _ => 0 };
			switch (w.Length > need ? w[0] : "")
			{
				case "show": output.Write(Show()); break;
				case "wait": Wait(n[0]); break;
				case "down": Frame(n[0], n[1], true); break;
				case "move": Frame(n[0], n[1], Input.GetMouseButton(0)); break;
				case "up": Frame(mouse.x, mouse.y, false); break;
				case "click":
					Frame(n[0], n[1], true);
					Frame(n[0], n[1], false);
					break;
				case "dclick":
					Frame(n[0], n[1], true);
					Frame(n[0], n[1], false);
					Frame(n[0], n[1], true, 2);
					Frame(n[0], n[1], false, 2);
					break;
				case "drag":
					Frame(n[0], n[1], true);
					// The tile moves in equal eighths with the button held, so drag 0 0 80 40
					// passes 10 5, then 20 10, and ends at 80 40 before the release.
					for (int i = 1; i <= 8; i++)
						Frame(n[0] + (n[2] - n[0]) * i / 8, n[1] + (n[3] - n[1]) * i / 8, true);
					Frame(n[2], n[3], false);
					break;
				case "key": Frame(mouse.x, mouse.y, false, 1, Enum.TryParse(w[1], true, out KeyCode k) ? k : (KeyCode)(-1)); break; // a key the game doesn't name
				default: output.WriteLine("commands: show, wait S, down X Y, move X Y, up, click X Y, dclick X Y, drag X1 Y1 X2 Y2, key NAME, quit"); break;
			}
		}

		static string ScreenPoint(Vector3 world)
		{
			Vector3 s = Camera.main.WorldToScreenPoint(world);
			return $"{Math.Round(s.x)} {Math.Round(s.y)}";
		}

		/// <summary>Where to let go of a dragged tile so that it comes down on this point: the game holds a dragged
		/// tile an eighth of the way from the table towards the camera.</summary>
		public static string DropPoint(Vector3 world)
		{
			Vector3 c = Camera.main.transform.position;
			// A tile held over table point m sits at (7m + c) / 8, so m = (8w - c) / 7; with the
			// camera at x 0, a target at x 7 needs m at x 8.
			return ScreenPoint(new Vector3((8 * world.x - c.x) / 7, 0, (8 * world.z - c.z) / 7));
		}

		static string Pips(TileInfo t) => $"[{t.upperValue}|{t.lowerValue}]";

		public static string Show()
		{
			StringWriter o = new StringWriter();
			o.WriteLine($"scene {Engine.sceneName}  time {Time.time:0.0}s  screen {Screen.width}x{Screen.height}");
			Camera cam = Camera.main;
			// With no camera, as in Settings, or no players list yet, only the GUI, sounds and
			// mirror are printed.
			GameInfo gi = cam ? cam.GetComponent<GameInfo>() : null;
			if (gi && gi.playersList != null)
			{
				PlayerContoller pc = cam.GetComponent<PlayerContoller>();
				bool human = pc.currentPlayer == 0 || GUISettingss.players[pc.currentPlayer];
				o.WriteLine($"turn: Player {pc.currentPlayer + 1} ({(GUISettingss.onlinemode ? (pc.currentPlayer == 0 ? "you" : "the other side") : human ? "human" : "computer")}){(pc.isAI ? ", computer playing" : "")}{(gi.endGame ? "  END OF MATCH" : "")}");
				foreach (Transform p in gi.playersList)
				{
					o.Write($"{p.name} rack:");
					foreach (Transform t in p.GetChild(0))
					{
						TileInfo info = t.GetComponent<TileInfo>();
						// A turn between 90 and 270 degrees about z means face down; red below 1
						// in _Color means grey, and a missing _Color counts as white.
						float z = t.localEulerAngles.z;
						Color c = t.GetComponent<Renderer>().materials[0].colors.TryGetValue("_Color", out Color col) ? col : Color.white;
						o.Write($"  {info.id} {Pips(info)} {(z > 90 && z < 270 ? "down" : "up")}{(c.r < 1 ? " grey" : "")} @{ScreenPoint(t.position)}");
					}
					o.WriteLine();
				}
				Transform add = cam.transform.Find("Add Tile");
				if (add)
					o.WriteLine($"Add Tile @{ScreenPoint(add.position)}  bag: {gi.tileBag.Count}");
				o.Write("chain:");
				foreach (GameObject t in GameInfo.chainList ?? Enumerable.Empty<GameObject>())
					o.Write($"  {t.GetComponent<TileInfo>().id} {Pips(t.GetComponent<TileInfo>())} at ({t.transform.position.x:0.#}, {t.transform.position.z:0.#}) yaw {t.transform.eulerAngles.y:0}");
				o.WriteLine();
				foreach (Transform placer in new[] { pc.pipPlacer_1, pc.pipPlacer_2 })
				{
					o.Write($"{placer.name} pip {placer.GetComponent<PlacerInfo>().pipData}:");
					foreach (Transform a in placer)
						if (a.GetComponent<Collider>())
							o.Write($"  {a.name} {(a.GetComponent<Collider>().enabled ? "on" : "off")} @{DropPoint(a.position)}");
					o.WriteLine();
				}
				GameObject first = GameObject.Find("First");
				if (first)
					o.WriteLine($"First @{DropPoint(first.transform.position)}");
			}
			// Button centres flip GUI y, which counts from the top: a button at y 100 with height
			// 40 on a 720 screen gives 600.
			foreach (GUI.Drawn d in GUI.drawn)
				o.WriteLine(d.kind == "button"
					? $"gui button \"{d.text}\" click {Math.Round(d.rect.x + d.rect.width / 2)} {Math.Round(Screen.height - d.rect.y - d.rect.height / 2)}"
					: $"gui {d.kind} \"{d.text}\" at {d.rect.x:0} {d.rect.y:0} size {d.rect.width:0}x{d.rect.height:0}");
			if (AudioSource.played.Count > 0)
				o.WriteLine("sounds: " + string.Join(", ", AudioSource.played));
			// Clearing here makes each listing hold only the sounds played since the previous
			// Show.
			AudioSource.played.Clear();
			GameObject mirror = GameObject.Find("Reflection");
			if (mirror)
				o.WriteLine($"mirror at {mirror.transform.position}");
			if (Engine.sceneName == "Settings")
				o.WriteLine("(the Settings scene: the settings menu would show here)");
			return o.ToString();
		}
	}
}
