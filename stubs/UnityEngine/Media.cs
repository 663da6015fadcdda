// Stand-in for the Unity engine (not Unity's code): input a host sets, recorded GUI, audio and renderers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode { None, Space, R }

	public static class Input
	{
		public static Vector3 mousePosition;
		internal static bool[] buttons = new bool[3], buttonDown = new bool[3], buttonUp = new bool[3];
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static int clickCount;

		/// <summary>The host's input for the next frame: the left button's state, a double click, a key.</summary>
		public static void Set(Vector3 mouse, bool leftButton, int clicks = 1, KeyCode key = KeyCode.None)
		{
			mousePosition = mouse;
			buttonDown[0] = leftButton && !buttons[0];
			buttonUp[0] = !leftButton && buttons[0];
			buttons[0] = leftButton;
			clickCount = clicks;
			if (key != KeyCode.None)
				keysDown.Add(key);
		}

		internal static void EndFrame()
		{
			buttonDown[0] = buttonUp[0] = false;
			keysDown.Clear();
		}

		public static bool GetMouseButton(int b) => buttons[b];
		public static bool GetMouseButtonUp(int b) => buttonUp[b];
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		public static bool anyKeyDown => keysDown.Count > 0 || buttonDown[0];
	}

	public enum EventType { MouseDown, MouseUp, Repaint }

	public class Event
	{
		public EventType type;
		public int clickCount;
		public bool isMouse => type != EventType.Repaint;
		public static Event current = new Event { type = EventType.Repaint };
	}

	public enum TextAnchor { UpperLeft, UpperCenter, MiddleCenter }

	public class Texture2D : Object
	{
		public Texture2D(string name) { this.name = name; }
	}

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.white;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public TextAnchor alignment;
		public int fontSize;
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle();
	}

	public static class GUI
	{
		public class Drawn
		{
			public string kind, text;
			public Rect rect;
		}

		public static Matrix4x4 matrix;
		public static GUISkin skin = new GUISkin();
		/// <summary>What the last OnGUI pass drew, in screen pixels from the top left.</summary>
		public static List<Drawn> drawn = new List<Drawn>();
		static Stack<Vector3> groups = new Stack<Vector3>();

		internal static void BeginFrame()
		{
			drawn = new List<Drawn>();
			groups.Clear();
			Event.current = new Event { type = Input.buttonDown[0] ? EventType.MouseDown : Input.buttonUp[0] ? EventType.MouseUp : EventType.Repaint, clickCount = Input.clickCount };
		}

		static Rect Record(string kind, Rect r, string text)
		{
			Vector3 g = groups.Count > 0 ? groups.Peek() : Vector3.zero;
			// Only the x scale is applied, to both axes, and the matrix's translation and rotation
			// are ignored, unlike Unity, which applies the whole GUI matrix.
			float s = matrix.scale.x == 0 ? 1 : matrix.scale.x;
			Rect screen = new Rect((r.x + g.x) * s, (r.y + g.y) * s, r.width * s, r.height * s);
			drawn.Add(new Drawn { kind = kind, text = text, rect = screen });
			return screen;
		}

		/// <summary>
		/// The style argument is ignored in this stub, unlike Unity, which draws with it.
		/// </summary>
		public static void Box(Rect r, string text, GUIStyle style = null) => Record("box", r, text);
		public static void Label(Rect r, string text, GUIStyle style = null) => Record("label", r, text);
		public static void Label(Rect r, Texture2D image) => Record("image", r, image ? image.name : string.Empty);

		public static bool Button(Rect r, string text)
		{
			Rect screen = Record("button", r, text);
			// Returns true on the press inside the rect, unlike Unity, whose button reports the
			// click on release.
			return Event.current.type == EventType.MouseDown && screen.Contains(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		}

		public static void BeginGroup(Rect r)
		{
			Vector3 g = groups.Count > 0 ? groups.Peek() : Vector3.zero;
			groups.Push(new Vector3(g.x + r.x, g.y + r.y, 0));
		}

		public static void EndGroup() => groups.Pop();
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// Every clip lasts one second in this stub, unlike Unity, where length is the clip's real
		/// duration.
		/// </summary>
		public float length = 1;
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		/// <summary>Every Play, in order, for the host to list.</summary>
		public static List<string> played = new List<string>();
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		float endsAt = -1;

		public void Play()
		{
			played.Add(clip ? clip.name : "(none)");
			endsAt = Time.time + (clip ? clip.length : 0);
		}

		public bool isPlaying => Time.time < endsAt;
	}

	public class Material : Object
	{
		public Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Material(string name) { this.name = name; }
		public void SetColor(string property, Color color) => colors[property] = color;
		internal Material Copy() => new Material(name + " (Instance)") { colors = new Dictionary<string, Color>(colors) };
	}

	public class Renderer : Behaviour
	{
		Material[] shared = new Material[0];
		bool instanced;
		public bool castShadows = true;

		public Material material { get => materials.FirstOrDefault(); set => materials = new[] { value }; }

		// Like Unity, reading materials gives this renderer its own copies.
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					shared = shared.Select(m => m.Copy()).ToArray();
					instanced = true;
				}
				return shared;
			}
			set
			{
				shared = value;
				instanced = false;
			}
		}

		internal override Component Copy()
		{
			Renderer r = (Renderer)base.Copy();
			r.instanced = false;
			return r;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public enum LightShadows { None, Hard, Soft }

	public class Light : Behaviour
	{
		public LightShadows shadows = LightShadows.Soft;
	}
}
