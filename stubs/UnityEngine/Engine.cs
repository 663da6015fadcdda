// Stand-in for the Unity engine (not Unity's code): the scene, the frame loop and scene loading that a host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static List<GameObject> objects = new List<GameObject>();
		public static string sceneName;
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static string levelToLoad;

		/// <summary>Takes a hierarchy out of the scene, as an asset that Instantiate copies.</summary>
		public static GameObject Prefab(GameObject root)
		{
			foreach (Transform t in All(root.transform))
				objects.Remove(t.gameObject);
			return root;
		}

		static IEnumerable<Transform> All(Transform t) => new[] { t }.Concat(t.children.ToList().SelectMany(All));

		internal static GameObject Clone(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(original.transform, null, map);
			foreach (Component c in map.Values.OfType<Component>())
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(c) is Object o && map.TryGetValue(o, out Object copy))
						f.SetValue(c, copy);
			return root;
		}

		static GameObject CloneTree(Transform source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(source.name) { layer = source.gameObject.layer, tag = source.tag, active = source.gameObject.active };
			g.components.Clear();
			map[source.gameObject] = g;
			foreach (Component c in source.gameObject.components.Where(c => !c.destroyed))
			{
				Component copy = g.Attach(c.Copy());
				if (copy is MonoBehaviour b)
					b.started = false;
				map[c] = copy;
			}
			g.transform = (Transform)map[source];
			g.transform.parentT = parent;
			parent?.children.Add(g.transform);
			foreach (Transform child in source.children)
				CloneTree(child, g.transform, map);
			return g;
		}

		/// <summary>Clears the scene and runs the builder registered for the name; statics stay.</summary>
		public static void Load(string name)
		{
			foreach (GameObject g in objects)
				g.destroyed = true;
			objects.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			Physics.touching.Clear();
			sceneName = name;
			scenes[name]();
		}

		static IEnumerable<MonoBehaviour> Behaviours() =>
			objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled && !b.destroyed).ToList();

		/// <summary>One frame: Start, physics, mouse, Update, coroutines, OnGUI, then deferred Destroy and LoadLevel.</summary>
		public static void Frame()
		{
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
			{
				b.started = true;
				b.Send("Start");
			}
			Physics.Step();
			if (Input.buttonDown[0] && Camera.main && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
				hit.transform.gameObject.SendMessage("OnMouseDown", null);
			foreach (MonoBehaviour b in Behaviours())
				if (b.enabled && !b.destroyed)
					b.Send("Update");
			foreach (Coroutine c in coroutines.ToList())
				if (c.resumeAt <= Time.time + 1e-4f)
					Step(c);
			coroutines.RemoveAll(c => c.stack.Count == 0);
			GUI.BeginFrame();
			foreach (MonoBehaviour b in Behaviours())
			{
				GUI.matrix = new Matrix4x4 { scale = new Vector3(1, 1, 1) };
				b.Send("OnGUI");
			}
			foreach (var d in destroyQueue.Where(d => d.at <= Time.time + 1e-4f).ToList())
			{
				destroyQueue.Remove(d);
				Kill(d.obj);
			}
			Input.EndFrame();
			if (levelToLoad != null)
			{
				string name = levelToLoad;
				levelToLoad = null;
				Load(name);
			}
		}

		static void Kill(Object obj)
		{
			// Destroying a Transform here destroys its whole GameObject, whereas Unity refuses to
			// destroy a Transform and logs an error.
			if (obj is Component c && !(c is Transform))
				c.destroyed = true;
			else if (obj is GameObject || obj is Transform)
			{
				GameObject g = obj as GameObject ?? ((Transform)obj).gameObject;
				g.transform.parentT?.children.Remove(g.transform);
				foreach (Transform t in All(g.transform))
				{
					t.gameObject.destroyed = true;
					t.gameObject.components.ForEach(x => x.destroyed = true);
					objects.Remove(t.gameObject);
				}
			}
		}

		internal static void Step(Coroutine c)
		{
			while (c.stack.Count > 0)
			{
				if (!c.owner.gameObject || c.owner.destroyed)
				{
					c.stack.Clear();
					return;
				}
				IEnumerator e = c.stack.Peek();
				if (!e.MoveNext())
				{
					c.stack.Pop();
					continue;
				}
				if (e.Current is IEnumerator nested)
				{
					c.stack.Push(nested);
					continue;
				}
				c.resumeAt = Time.time + (e.Current is WaitForSeconds w ? w.seconds : Time.deltaTime);
				return;
			}
		}
	}

	public static class Time
	{
		public static float time;
		/// <summary>
		/// Every frame here lasts exactly 1/30 s, whereas Unity measures deltaTime from the real
		/// time each frame takes.
		/// </summary>
		public static float deltaTime = 1f / 30;
	}

	public enum RuntimePlatform { WindowsPlayer, LinuxPlayer, IPhonePlayer, Android }

	public static class Application
	{
		/// <summary>
		/// Fixed at LinuxPlayer whatever the machine, whereas Unity reports the platform actually
		/// running.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static void LoadLevel(string name) => Engine.levelToLoad = name;
	}

	public static class Screen
	{
		/// <summary>
		/// These are plain settable fields here, whereas Unity's Screen.width and height are
		/// read-only and follow the window.
		/// </summary>
		public static int width = 1280, height = 720;
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values are kept in memory only and are lost when the program exits, whereas Unity saves
		/// PlayerPrefs to disk.
		/// </summary>
		static Dictionary<string, object> values = new Dictionary<string, object>();
		public static int GetInt(string key) => values.TryGetValue(key, out object v) && v is int i ? i : 0;
		public static void SetInt(string key, int value) => values[key] = value;
		public static string GetString(string key) => values.TryGetValue(key, out object v) && v is string s ? s : string.Empty;
		public static void SetString(string key, string value) => values[key] = value;
	}

	public static class Debug
	{
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}
