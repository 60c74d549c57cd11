// Stand-in for the Unity engine, which these machines lack and which is not rebuilt: the value
// types, input, time, screen and GUI that src/ calls, with only the members that it calls.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator * (Vector3 a, float d) {
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public override string ToString () {
			return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
		}
	}

	public struct Quaternion {
		public float x, y, z, w;
	}

	public struct Color {
		public float r, g, b, a;

		public static Color white { get { return new Color(1, 1, 1); } }

		public Color (float r, float g, float b) : this(r, g, b, 1) {
		}

		public Color (float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public override string ToString () {
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.000}, {1:0.000}, {2:0.000}, {3:0.000})", r, g, b, a);
		}
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public override string ToString () {
			return string.Format(CultureInfo.InvariantCulture, "({0:0.#}, {1:0.#}, {2:0.#} x {3:0.#})", x, y, width, height);
		}
	}

	public static class Mathf {
		public static int Abs (int value) {
			return value < 0 ? -value : value;
		}
	}

	public static class Random {
		static readonly System.Random source = new System.Random();

		/// <summary>
		/// The upper bound is excluded.
		/// </summary>
		public static int Range (int min, int max) {
			return source.Next(min, max);
		}

		public static float Range (float min, float max) {
			return min + (float)source.NextDouble() * (max - min);
		}
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
	}

	public static class Screen {
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	public enum KeyCode {
		Space
	}

	public static class Input {
		internal static ICollection<string> down = new List<string>();

		/// <summary>
		/// True in the frame in which that key went down.
		/// </summary>
		public static bool GetKeyDown (string name) {
			return down.Contains(name);
		}

		public static bool GetKeyDown (KeyCode key) {
			return GetKeyDown(key.ToString().ToLowerInvariant());
		}
	}

	public class GUIStyle {
	}

	/// <summary>
	/// Draws nothing: each frame's textures, labels and buttons are kept in drawn, in order, for
	/// the host to show.
	/// </summary>
	public static class GUI {
		public class Drawn {
			public string kind, text;
			public Rect rect;
			public Color color;
		}

		public static Color color = Color.white;
		public static readonly List<Drawn> drawn = new List<Drawn>();
		internal static Vector3? click;

		static void Draw (string kind, Rect rect, string text) {
			drawn.Add(new Drawn { kind = kind, rect = rect, text = text, color = color });
		}

		public static void DrawTexture (Rect position, Texture image) {
			Draw("texture", position, image.name);
		}

		public static void Label (Rect position, string text, GUIStyle style) {
			Draw("label", position, text);
		}

		/// <summary>
		/// True in the frame in which a click lands on it.
		/// </summary>
		public static bool Button (Rect position, string text, GUIStyle style) {
			Draw("button", position, text);
			return click.HasValue && click.Value.x >= position.x && click.Value.x < position.x + position.width
				&& click.Value.y >= position.y && click.Value.y < position.y + position.height;
		}
	}
}
