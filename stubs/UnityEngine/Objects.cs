// Stand-in for the Unity engine, which these machines lack and which is not rebuilt: the objects
// and components that src/ calls, with only the members that it calls, doing their plain work.
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		public string name;

		/// <summary>
		/// Copies a GameObject and its components with their field values; the copy is named
		/// "NAME(Clone)" and takes part in frames from the next one.
		/// </summary>
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			GameObject source = (GameObject)original;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (Component component in source.components) {
				if (!(component is Transform)) {
					copy.Add(component.Copy());
				}
			}
			return copy;
		}

		/// <summary>
		/// Takes the object out of the scene once that much game time has passed.
		/// </summary>
		public static void Destroy (Object obj, float t) {
			Engine.dying[(GameObject)obj] = Engine.time + t;
		}
	}

	public class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		public Transform transform;

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public T AddComponent<T> () where T : Component, new() {
			T component = new T();
			Add(component);
			return component;
		}

		internal void Add (Component component) {
			component.gameObject = this;
			components.Add(component);
		}

		/// <summary>
		/// Finds a component by its type's name, as the scripts ask for it.
		/// </summary>
		public Component GetComponent (string type) {
			return components.Find(c => c.GetType().Name == type);
		}

		public T GetComponent<T> () where T : Component {
			return (T)components.Find(c => c is T);
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return gameObject.GetComponent<Rigidbody>(); } }

		public Component GetComponent (string type) {
			return gameObject.GetComponent(type);
		}

		internal virtual Component Copy () {
			return (Component)MemberwiseClone();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation;
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material = new Material();

		internal override Component Copy () {
			Renderer copy = (Renderer)base.Copy();
			copy.material = new Material();
			copy.material.colors = new Dictionary<string, Color>(material.colors);
			return copy;
		}
	}

	public class MeshRenderer : Renderer {
	}

	public class Material {
		internal Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Color color {
			get {
				Color value;
				return colors.TryGetValue("_Color", out value) ? value : Color.white;
			}
		}

		public void SetColor (string property, Color value) {
			colors[property] = value;
		}
	}

	public class Collider : Component {
		public bool enabled = true;
	}

	public class BoxCollider : Collider {
		public Vector3 size = new Vector3(1, 1, 1);
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
	}

	public class Collision {
		public GameObject gameObject;
	}

	public class ParticleSystem : Component {
		public Color startColor;

		public bool isPlaying { get; private set; }

		public void Play () {
			isPlaying = true;
		}

		public void Stop () {
			isPlaying = false;
		}
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public float pitch = 1;

		/// <summary>
		/// Nothing sounds; the host hears of each clip that starts through Engine.Played.
		/// </summary>
		public void Play () {
			if (Engine.Played != null) {
				Engine.Played(this);
			}
		}

		public void Stop () {
		}
	}

	/// <summary>
	/// A named blank placeholder: no sound.
	/// </summary>
	public class AudioClip : Object {
	}

	public class Texture : Object {
	}

	/// <summary>
	/// A named blank placeholder: no pixels.
	/// </summary>
	public class Texture2D : Texture {
	}
}
