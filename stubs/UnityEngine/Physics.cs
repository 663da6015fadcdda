// Stand-in for the Unity engine (not Unity's code): box colliders, raycasts, trigger enters and the camera's projection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Behaviour
	{
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);

		internal bool Live => enabled && !destroyed && gameObject && gameObject.activeInHierarchy;

		// World-space bounds; the game turns things by right angles only, so these are exact.
		internal (Vector3 min, Vector3 max) Bounds()
		{
			Vector3 c = transform.position + transform.rotation * center;
			Vector3 min = c, max = c;
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = c + transform.rotation * new Vector3(size.x * ((i & 1) - 0.5f), size.y * (((i >> 1) & 1) - 0.5f), size.z * (((i >> 2) & 1) - 0.5f));
				min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
				max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
			}
			return (min, max);
		}

		// Distance along the ray to the box, tested in the box's own space.
		internal float? Hit(Ray ray)
		{
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			Vector3 o = inv * (ray.origin - transform.position) - center, d = inv * ray.direction;
			float near = 0, far = float.MaxValue;
			float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, hh = { size.x / 2, size.y / 2, size.z / 2 };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(dd[i]) < 1e-6f)
				{
					if (Math.Abs(oo[i]) > hh[i])
						return null;
					continue;
				}
				float t1 = (-hh[i] - oo[i]) / dd[i], t2 = (hh[i] - oo[i]) / dd[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			// A ray that starts inside the box hits at distance 0, unlike Unity, whose raycasts
			// miss colliders that contain the ray's origin.
			return near <= far ? near : null;
		}
	}

	public enum RigidbodyConstraints { None, FreezeAll }

	public class Rigidbody : Component
	{
		/// <summary>
		/// Neither field has an effect in this stub, which moves nothing, unlike Unity, whose
		/// Rigidbody applies gravity and constraints.
		/// </summary>
		public bool useGravity = true;
		public RigidbodyConstraints constraints;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform => collider ? collider.transform : null;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		internal static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

		static IEnumerable<BoxCollider> Colliders() =>
			Engine.objects.SelectMany(g => g.components.OfType<BoxCollider>()).Where(c => c.Live).ToList();

		public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, float.MaxValue, DefaultRaycastLayers);

		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit();
			float best = distance;
			foreach (BoxCollider c in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
			{
				float? d = c.Hit(ray);
				if (d.HasValue && d.Value <= best)
				{
					best = d.Value;
					hit = new RaycastHit { collider = c, distance = d.Value, point = ray.GetPoint(d.Value) };
				}
			}
			return hit.collider;
		}

		// Pairs that begin overlapping, where either side has a Rigidbody, get OnTriggerEnter on both objects.
		internal static void Step()
		{
			List<BoxCollider> all = Colliders().ToList();
			var bounds = all.ToDictionary(c => c, c => c.Bounds());
			HashSet<(BoxCollider, BoxCollider)> now = new HashSet<(BoxCollider, BoxCollider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					BoxCollider a = all[i], b = all[j];
					// No trigger flag is checked, so solid boxes also get OnTriggerEnter, unlike
					// Unity, which sends it only when one of the pair is a trigger.
					if (!a.GetComponent<Rigidbody>() && !b.GetComponent<Rigidbody>())
						continue;
					var (amin, amax) = bounds[a];
					var (bmin, bmax) = bounds[b];
					const float e = 1e-3f;
					if (amin.x < bmax.x - e && bmin.x < amax.x - e && amin.y < bmax.y - e && bmin.y < amax.y - e && amin.z < bmax.z - e && bmin.z < amax.z - e)
						now.Add((a, b));
				}
			foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList())
			{
				if (a.Live && b.Live)
				{
					a.gameObject.SendMessage("OnTriggerEnter", b);
					b.gameObject.SendMessage("OnTriggerEnter", a);
				}
			}
			touching = now;
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f;

		public static Camera main => Engine.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c);

		float Tan => (float)Math.Tan(fieldOfView * Math.PI / 360);
		float Aspect => (float)Screen.width / Screen.height;

		Vector3 Direction(Vector3 screen) => transform.rotation * new Vector3((2 * screen.x / Screen.width - 1) * Tan * Aspect, (2 * screen.y / Screen.height - 1) * Tan, 1);

		public Ray ScreenPointToRay(Vector3 screen) => new Ray(transform.position, Direction(screen));

		public Vector3 ScreenToWorldPoint(Vector3 screen) => transform.position + Direction(screen) * screen.z;

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			return new Vector3((p.x / p.z / (Tan * Aspect) + 1) * Screen.width / 2, (p.y / p.z / Tan + 1) * Screen.height / 2, p.z);
		}
	}
}
