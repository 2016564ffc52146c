// Stand-in for the Unity engine: input, application, resources and the frame loop, all driven by
// the host program that builds the scene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum KeyCode { Escape }
	public enum CursorLockMode { None, Locked }

	// The host sets what is held: axes by name, and buttons, mouse buttons ("Mouse0") and keys by name.
	public static class Input {
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static HashSet<string> held = new HashSet<string>();

		public static float GetAxisRaw (string axisName) { return axes.GetValueOrDefault(axisName); }
		public static float GetAxis (string axisName) { return GetAxisRaw(axisName); }
		public static bool GetButton (string buttonName) { return held.Contains(buttonName); }
		public static bool GetMouseButton (int button) { return held.Contains("Mouse" + button); }
		public static bool GetKey (KeyCode key) { return held.Contains(key.ToString()); }
	}

	public static class Cursor {
		public static bool visible = true;
		public static CursorLockMode lockState;
	}

	public static class Application {
		// Builders of the levels, by number, and the quit flag that the host reads.
		public static List<Action> levels = new List<Action>();
		public static bool quit;
		public static int loadedLevel;
		internal static int pending = -1;

		public static void Quit () { quit = true; }
		// Takes effect at the end of the frame.
		public static void LoadLevel (int index) { pending = index; }
	}

	public static class Resources {
		public static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static Object Load (string path) { return assets.GetValueOrDefault(path); }
	}

	// The frame loop, with a plain physics of circles: no bounce is solved.
	public static class Engine {
		public static List<GameObject> objects = new List<GameObject>();
		public static int frames;
		internal static List<GameObject> doomed = new List<GameObject>();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		// Replaces the scene with the level's builder.
		public static void Load (int level) {
			foreach(GameObject o in objects) o.destroyed = true;
			objects.Clear();
			doomed.Clear();
			touching.Clear();
			Random.source = new System.Random(1);
			Application.loadedLevel = level;
			Application.pending = -1;
			Application.levels[level]();
		}

		// One frame of 0.02 s.
		public static void Step () {
			foreach(MonoBehaviour m in Scripts(false)) {
				m.started = true;
				m.Call("Start");
			}
			foreach(MonoBehaviour m in Scripts(true)) m.Call("FixedUpdate");
			Physics();
			foreach(MonoBehaviour m in Scripts(true)) m.Call("Update");
			foreach(Component c in Live().SelectMany(o => o.components).ToList()) c.Tick();
			foreach(GameObject o in doomed) Kill(o);
			doomed.Clear();
			frames++;
			if(Application.pending >= 0) Load(Application.pending);
		}

		// The objects in play: prefabs and destroyed objects are left out.
		public static List<GameObject> Live () { return objects.Where(o => o.activeInHierarchy).ToList(); }

		static List<MonoBehaviour> Scripts (bool started) {
			return Live().SelectMany(o => o.GetComponents<MonoBehaviour>()).Where(m => m.started == started).ToList();
		}

		static void Kill (GameObject o) {
			o.destroyed = true;
			objects.Remove(o);
			foreach(Transform child in o.transform.children) Kill(child.gameObject);
		}

		static void Physics () {
			List<GameObject> live = Live();
			foreach(Rigidbody2D b in live.SelectMany(o => o.GetComponents<Rigidbody2D>())) {
				b.velocity = b.velocity * (1 / (1 + b.drag * Time.deltaTime));
				b.transform.position += (Vector3)(b.velocity * Time.deltaTime);
			}

			List<CircleCollider2D> circles = live.SelectMany(o => o.GetComponents<CircleCollider2D>()).ToList();
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			for(int i = 0; i < circles.Count; i++) {
				for(int j = i + 1; j < circles.Count; j++) {
					CircleCollider2D a = circles[i], b = circles[j];
					// A collider that a message disabled takes no further part in this step.
					if(!a.enabled || !b.enabled || a.gameObject == b.gameObject) continue;
					Vector2 apart = a.transform.position - b.transform.position;
					if(apart.magnitude >= Radius(a) + Radius(b) || !a.attachedRigidbody && !b.attachedRigidbody) continue;

					bool first = now.Add((a, b)) && !touching.Contains((a, b));
					if(a.isTrigger || b.isTrigger) {
						if(first) {
							Send(a, "OnTriggerEnter2D", b);
							Send(b, "OnTriggerEnter2D", a);
						}
						Send(a, "OnTriggerStay2D", b);
						Send(b, "OnTriggerStay2D", a);
					} else if(first) {
						// One contact, its normal pointing from the other body to this one.
						Send(a, "OnCollisionEnter2D", Contact(b, apart.normalized));
						Send(b, "OnCollisionEnter2D", Contact(a, -apart.normalized));
					}
				}
			}
			touching = now;
		}

		static float Radius (CircleCollider2D c) { return c.radius * c.transform.localScale.x; }

		static void Send (Collider2D to, string message, object value) {
			to.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}

		static Collision2D Contact (Collider2D other, Vector2 normal) {
			return new Collision2D { contacts = new[] { new ContactPoint2D { collider = other, normal = normal } } };
		}
	}
}
