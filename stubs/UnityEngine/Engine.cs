// Stand-in for the Unity engine's player loop, which these machines lack and which is not rebuilt:
// no Unity member, only what a host needs to run the scripts' frames as the engine would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly Dictionary<GameObject, float> dying = new Dictionary<GameObject, float>();
		public static float time;
		public static Action<AudioSource> Played;
		const float PHYSICS_STEP = 0.02f;

		/// <summary>
		/// Empties the scene, as loading a new one would.
		/// </summary>
		public static void Reset () {
			objects.Clear();
			dying.Clear();
			time = 0;
			Played = null;
			GUI.drawn.Clear();
		}

		/// <summary>
		/// One frame: each script's Start once, then Update, then in each physics step of at most
		/// PHYSICS_STEP seconds bodies move by their velocity and both objects of each pair of
		/// enabled overlapping boxes get OnCollisionStay, then OnGUI. Objects made during the frame
		/// join the next one.
		/// </summary>
		public static void Frame (float deltaTime, ICollection<string> keys, Vector3? click) {
			time += deltaTime;
			Time.deltaTime = deltaTime;
			foreach (KeyValuePair<GameObject, float> entry in dying.ToList()) {
				if (entry.Value <= time) {
					objects.Remove(entry.Key);
					dying.Remove(entry.Key);
				}
			}
			Input.down = keys;
			GUI.click = click;

			List<GameObject> frame = objects.ToList();
			List<MonoBehaviour> scripts = frame.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour script in scripts.Where(s => !s.started)) {
				script.started = true;
				Send(script, "Start");
			}
			foreach (MonoBehaviour script in scripts) {
				Send(script, "Update");
			}
			int steps = Math.Max(1, (int)Math.Ceiling(deltaTime / PHYSICS_STEP - 0.001f));
			for (int step = 0; step < steps; step++) {
				foreach (GameObject o in frame) {
					Rigidbody body = o.GetComponent<Rigidbody>();
					if (body != null) {
						o.transform.position += body.velocity * (deltaTime / steps);
					}
				}
				List<BoxCollider> boxes = frame.Select(o => o.GetComponent<BoxCollider>()).Where(b => b != null && b.enabled).ToList();
				for (int i = 0; i < boxes.Count; i++) {
					for (int j = i + 1; j < boxes.Count; j++) {
						if (Overlap(boxes[i], boxes[j])) {
							Touch(boxes[i].gameObject, boxes[j].gameObject);
							Touch(boxes[j].gameObject, boxes[i].gameObject);
						}
					}
				}
			}
			GUI.drawn.Clear();
			foreach (MonoBehaviour script in scripts) {
				Send(script, "OnGUI");
			}
		}

		static bool Overlap (BoxCollider a, BoxCollider b) {
			Vector3 p = a.transform.position, q = b.transform.position;
			return Math.Abs(p.x - q.x) * 2 < a.size.x + b.size.x
				&& Math.Abs(p.y - q.y) * 2 < a.size.y + b.size.y
				&& Math.Abs(p.z - q.z) * 2 < a.size.z + b.size.z;
		}

		static void Touch (GameObject self, GameObject other) {
			foreach (MonoBehaviour script in self.components.OfType<MonoBehaviour>().ToList()) {
				Send(script, "OnCollisionStay", new Collision { gameObject = other });
			}
		}

		/// <summary>
		/// Calls the script's method of that name, public or private, where it has one.
		/// </summary>
		static void Send (MonoBehaviour script, string message, params object[] args) {
			MethodInfo method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null) {
				method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
		}
	}
}
