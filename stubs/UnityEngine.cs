// A plain stand-in for the Unity engine, written from this game's calls: objects and components,
// messages found by name, the 0.02 s frame, coroutines and invokes, and 2D circle physics. Engine is
// the host's side of it: the scene's objects, loading a level and running a frame. It draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2 (0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y); } }
		public Vector2 normalized { get { float m = magnitude; return m > 0 ? new Vector2 (x / m, y / m) : zero; } }
		public void Normalize () { this = normalized; }
		public static float Distance (Vector2 a, Vector2 b) { return (a - b).magnitude; }
		public static Vector2 operator + (Vector2 a, Vector2 b) { return new Vector2 (a.x + b.x, a.y + b.y); }
		public static Vector2 operator - (Vector2 a, Vector2 b) { return new Vector2 (a.x - b.x, a.y - b.y); }
		public static Vector2 operator * (Vector2 a, float d) { return new Vector2 (a.x * d, a.y * d); }
		public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y, 0); }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }
		public static Vector3 Cross (Vector3 a, Vector3 b) { return new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator - (Vector3 a) { return new Vector3 (-a.x, -a.y, -a.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
	}

	// A rotation about z only, kept as degrees counterclockwise.
	public struct Quaternion {
		internal float angle;
		public static Quaternion identity { get { return new Quaternion (); } }
		/// <summary>
		/// The forward argument is ignored and the angle comes from upwards alone, which agrees
		/// with Unity only when forward lies along z.
		/// </summary>
		public static Quaternion LookRotation (Vector3 forward, Vector3 upwards) {
			return new Quaternion { angle = (float)(Math.Atan2 (-upwards.x, upwards.y) * 180 / Math.PI) };
		}
		public static Quaternion RotateTowards (Quaternion from, Quaternion to, float maxDegreesDelta) {
			float delta = ((to.angle - from.angle) % 360 + 540) % 360 - 180;
			return new Quaternion { angle = from.angle + Math.Clamp (delta, -maxDegreesDelta, maxDegreesDelta) };
		}
		public static Vector3 operator * (Quaternion q, Vector3 v) {
			double r = q.angle * Math.PI / 180, c = Math.Cos (r), s = Math.Sin (r);
			return new Vector3 ((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
		}
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color (float r, float g, float b) : this (r, g, b, 1) { }
		public static Color red { get { return new Color (1, 0, 0); } }
	}

	public static class Time {
		/// <summary>
		/// Every frame lasts 0.02 s here, in Update as in FixedUpdate, unlike Unity, where
		/// deltaTime in Update is the measured frame time.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
		public static float time { get { return (float)Engine.now; } }
	}

	public static class Application {
		public static int loadedLevel;
		public static void LoadLevel (int index) { Engine.levelToLoad = index; }
	}

	public static class Debug {
		public static void DrawRay (Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public class WaitForSecondsRealtime {
		public float waitTime;
		/// <summary>
		/// The wait is counted in simulated frame time (Engine.now), unlike Unity, which waits in
		/// unscaled real time.
		/// </summary>
		public WaitForSecondsRealtime (float time) { waitTime = time; }
	}

	public class Object {
		// Copies the whole object with copies of its components; a component gives its copy's twin.
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object {
			GameObject source = original as GameObject ?? (original as Component).gameObject;
			GameObject copy = new GameObject (source.name) { tag = source.tag, layer = source.layer };
			copy.components.Clear ();
			foreach (Component c in source.components) {
				// MemberwiseClone copies shallowly, so a copied script's object references still
				// point at the original's objects, whereas Unity redirects references within the
				// copied object to the copy.
				Component twin = (Component)c.MemberwiseClone ();
				twin.gameObject = copy;
				copy.components.Add (twin);
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return original is GameObject ? copy as T : copy.components [source.components.IndexOf (original as Component)] as T;
		}
		// Takes the object, or the component, away at the end of the frame.
		public static void Destroy (Object obj) { Engine.doomed.Add (obj); }
	}

	public class GameObject : Object {
		public string name, tag = "Untagged";
		public int layer;
		internal List<Component> components = new List<Component> ();
		public GameObject (string name) {
			this.name = name;
			AddComponent<Transform> ();
			Engine.objects.Add (this);
		}
		public bool activeSelf { get; private set; } = true;
		public Transform transform { get { return (Transform)components [0]; } }
		/// <summary>
		/// Only the flag changes; no OnEnable or OnDisable is sent, unlike Unity.
		/// </summary>
		public void SetActive (bool value) { activeSelf = value; }
		public bool CompareTag (string tag) { return this.tag == tag; }
		public T GetComponent<T> () where T : Component { return (T)components.Find (c => c is T); }
		public T AddComponent<T> () where T : Component, new() {
			T c = new T { gameObject = this };
			components.Add (c);
			return c;
		}
		public static GameObject Find (string name) { return Engine.objects.Find (o => o.activeSelf && o.name == name); }
		public static GameObject[] FindGameObjectsWithTag (string tag) { return Engine.objects.FindAll (o => o.activeSelf && o.tag == tag).ToArray (); }
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public T GetComponent<T> () where T : Component { return gameObject.GetComponent<T> (); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	// No parenting: localPosition is the position.
	public class Transform : Component {
		public Vector3 position, localScale = new Vector3 (1, 1, 1);
		public Quaternion rotation;
		public Vector3 localPosition { get { return position; } set { position = value; } }
		public Vector3 up { get { return rotation * new Vector3 (0, 1, 0); } }
		public void Translate (float x, float y, float z) { position = position + rotation * new Vector3 (x, y, z); }
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
		public static void print (object message) { Console.Error.WriteLine (message); }
		public void StartCoroutine (IEnumerator routine) { Engine.Step (new Engine.Routine { owner = this, body = routine }); }
		public void InvokeRepeating (string methodName, float time, float repeatRate) { StartCoroutine (Repeat (methodName, time, repeatRate)); }
		IEnumerator Repeat (string methodName, float time, float repeatRate) {
			yield return new WaitForSecondsRealtime (time);
			while (true) {
				Engine.Send (this, methodName);
				yield return new WaitForSecondsRealtime (repeatRate);
			}
		}
	}

	public class SpriteRenderer : Behaviour {
		public Color color;
	}

	public class TrailRenderer : Behaviour { }

	public class Animator : Behaviour { }

	public class ParticleSystem : Component { }

	// Makes no sound.
	public class AudioSource : Behaviour {
		/// <summary>
		/// isPlaying stays true once Play is called, unlike Unity, where it turns false when the
		/// clip ends.
		/// </summary>
		public bool isPlaying;
		public void Play () { isPlaying = true; }
	}

	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public float angularVelocity, drag, mass = 1;
		public Vector2 position { get { return transform.position; } }
		public void AddForce (Vector2 force) { velocity = velocity + force * (Time.deltaTime / mass); }
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;
	}

	public class Collision2D {
		public GameObject gameObject;
	}

	public struct RaycastHit2D {
		public Collider2D collider;
	}

	public struct LayerMask {
		public int value;
		public static implicit operator int (LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask (int value) { return new LayerMask { value = value }; }
	}

	public static class Physics2D {
		// The nearest enabled collider on the ray within the distance whose layer is in the mask; a ray
		// that starts inside one hits it.
		public static RaycastHit2D Raycast (Vector2 origin, Vector2 direction, float distance, int layerMask) {
			RaycastHit2D hit = new RaycastHit2D ();
			Vector2 d = direction.normalized;
			foreach (CircleCollider2D c in Engine.Colliders ()) {
				Vector2 f = origin - (Vector2)c.transform.position;
				float b = f.x * d.x + f.y * d.y, e = f.x * f.x + f.y * f.y - c.radius * c.radius;
				float along = e <= 0 ? 0 : -b - (float)Math.Sqrt (b * b - e);
				if ((layerMask & 1 << c.gameObject.layer) != 0 && along >= 0 && along <= distance) {
					distance = along;
					hit.collider = c;
				}
			}
			return hit;
		}
	}

	// The host's side: the objects of the loaded level, in creation order, and the frame.
	public static class Engine {
		public static List<GameObject> objects = new List<GameObject> ();
		public static Action<int> BuildLevel;
		internal static double now;
		internal static int frame, levelToLoad = -1;
		internal static List<Object> doomed = new List<Object> ();
		static List<Routine> routines = new List<Routine> ();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)> ();

		internal class Routine {
			public MonoBehaviour owner;
			public IEnumerator body;
			public double due;
			public int frame;
		}

		// Every object goes, then the host builds the level.
		public static void Load (int level) {
			objects.Clear ();
			routines.Clear ();
			doomed.Clear ();
			touching.Clear ();
			Application.loadedLevel = level;
			BuildLevel (level);
		}

		public static void Frame () {
			frame++;
			now = frame * (double)Time.deltaTime;
			Broadcast ("FixedUpdate");
			Physics ();
			Broadcast ("Update");
			Predicate<Routine> due = r => r.frame < frame && r.due <= now + 1e-6;
			List<Routine> ready = routines.FindAll (due);
			routines.RemoveAll (due);
			ready.ForEach (Step);
			foreach (Object o in doomed) {
				if (o is Component c) {
					c.gameObject.components.Remove (c);
				} else {
					objects.Remove ((GameObject)o);
					routines.RemoveAll (r => r.owner.gameObject == o);
				}
			}
			doomed.Clear ();
			if (levelToLoad >= 0) {
				Load (levelToLoad);
				levelToLoad = -1;
			}
		}

		// The enabled scripts of the active objects, in creation order.
		static IEnumerable<MonoBehaviour> Scripts (GameObject[] among) {
			foreach (GameObject o in among) {
				foreach (Component c in o.components.ToArray ()) {
					if (o.activeSelf && c is MonoBehaviour m && m.enabled) {
						yield return m;
					}
				}
			}
		}

		// Start goes first to each script that has not had it.
		static void Broadcast (string message) {
			foreach (MonoBehaviour m in Scripts (objects.ToArray ())) {
				if (!m.started) {
					m.started = true;
					Send (m, "Start");
				}
			}
			foreach (MonoBehaviour m in Scripts (objects.ToArray ())) {
				Send (m, message);
			}
		}

		internal static List<CircleCollider2D> Colliders () {
			List<CircleCollider2D> all = new List<CircleCollider2D> ();
			foreach (GameObject o in objects) {
				CircleCollider2D c = o.GetComponent<CircleCollider2D> ();
				if (o.activeSelf && c != null && c.enabled) {
					all.Add (c);
				}
			}
			return all;
		}

		// Bodies move and turn; then each pair of colliders that starts to overlap is told, both ways.
		static void Physics () {
			foreach (GameObject o in objects.ToArray ()) {
				Rigidbody2D body = o.GetComponent<Rigidbody2D> ();
				if (o.activeSelf && body != null) {
					// No gravity is applied, whereas a Unity Rigidbody2D falls under the default
					// gravity scale of 1.
					body.velocity = body.velocity * (1 / (1 + body.drag * Time.deltaTime));
					o.transform.position = o.transform.position + (Vector3)(body.velocity * Time.deltaTime);
					o.transform.rotation.angle += body.angularVelocity * Time.deltaTime;
				}
			}
			List<CircleCollider2D> all = Colliders ();
			HashSet<(Collider2D, Collider2D)> overlapping = new HashSet<(Collider2D, Collider2D)> ();
			for (int i = 0; i < all.Count; i++) {
				for (int j = i + 1; j < all.Count; j++) {
					if (Vector2.Distance (all [i].transform.position, all [j].transform.position) < all [i].radius + all [j].radius) {
						overlapping.Add ((all [i], all [j]));
					}
				}
			}
			// Overlapping solid colliders only get messages and are never pushed apart, unlike
			// Unity, which separates them.
			foreach ((Collider2D a, Collider2D b) in overlapping) {
				if (!touching.Contains ((a, b))) {
					Meet (a, b);
					Meet (b, a);
				}
			}
			touching = overlapping;
		}

		static void Meet (Collider2D self, Collider2D other) {
			foreach (MonoBehaviour m in Scripts (new[] { self.gameObject })) {
				// Messages go to any overlapping pair, even when neither object has a Rigidbody2D,
				// whereas Unity sends them only when at least one does.
				if (self.isTrigger || other.isTrigger) {
					Send (m, "OnTriggerEnter2D", other);
				} else {
					Send (m, "OnCollisionEnter2D", new Collision2D { gameObject = other.gameObject });
				}
			}
		}

		internal static void Send (MonoBehaviour m, string message, params object[] args) {
			try {
				m.GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (m, args);
			} catch (TargetInvocationException e) {
				Console.Error.WriteLine (e.InnerException);
			}
		}

		internal static void Step (Routine r) {
			try {
				if (!r.body.MoveNext ()) {
					return;
				}
			} catch (Exception e) {
				Console.Error.WriteLine (e);
				return;
			}
			r.due = now + ((r.body.Current as WaitForSecondsRealtime)?.waitTime ?? 0);
			r.frame = frame;
			routines.Add (r);
		}
	}
}
