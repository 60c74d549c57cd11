// Plays the engine's part with the stand-in from stubs/: builds the scene that the editor would
// load, runs frames of 1/60 s from typed lines, and prints what the screen shows and what plays.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public class Game {
	public const float FRAME = 1 / 60f;

	public GizmoScript gizmo;
	public PlayerControllerScript P1;
	public PlayerControllerScript P2;
	readonly TextWriter output;
	HashSet<string> keys = new HashSet<string>();
	Vector3? click;

	/// <summary>
	/// Reads typed lines until the end of input; "two-players" puts the right side on its keys.
	/// </summary>
	public static void Main (string[] args) {
		Game game = new Game(args.Contains("two-players"), Console.Out);
		string line;
		while ((line = Console.ReadLine()) != null) {
			game.Type(line);
		}
	}

	public Game (bool twoPlayers, TextWriter output) {
		this.output = output;
		Engine.Reset();
		GameObject gizmoObj = new GameObject("Gizmo");
		gizmo = gizmoObj.AddComponent<GizmoScript>();
		gizmoObj.AddComponent<AudioSource>();
		gizmo.MusicSpeaker = new GameObject("MusicSpeaker");
		gizmo.MusicSpeaker.AddComponent<AudioSource>();
		gizmo.MusicQueue = Clips("warmup", "intro", "main loop", "tutorial loop");
		gizmo.Praises = Clips(Numbered("praise", 4));
		gizmo.Warnings = Clips(Numbered("warning", 4));
		gizmo.TutorialMsgs = Clips(Numbered("tutorial", 6));
		gizmo.Gameovers = Clips(Numbered("gameover", 4));
		gizmo.bothud = new Texture2D { name = "bothud" };
		gizmo.fill = new Texture2D { name = "fill" };
		gizmo.fill2 = new Texture2D { name = "fill2" };
		gizmo.TexWarmup = new Texture2D { name = "TexWarmup" };
		gizmo.TexStart = new Texture2D { name = "TexStart" };
		gizmo.TexLogo = new Texture2D { name = "TexLogo" };
		gizmo.scoreStyle = new GUIStyle();

		GameObject minibot = Minibot("Minibot");
		GameObject minibot2 = Minibot("Minibot2");
		P1 = Player("P1", true, false, -1, gizmoObj, minibot, minibot2);
		P2 = Player("P2", false, !twoPlayers, 1, gizmoObj, minibot, minibot2);
		gizmo.P1cont = P1.gameObject;
		gizmo.P2cont = P2.gameObject;
		gizmo.VFXObjs = new GameObject[2];
		for (int i = 0; i < gizmo.VFXObjs.Length; i++) {
			gizmo.VFXObjs[i] = new GameObject("VFX" + (i + 1));
			gizmo.VFXObjs[i].AddComponent<ParticleSystem>();
		}
		gizmo.NUM_VFX_OBJS = gizmo.VFXObjs.Length;

		Engine.Played = source => output.WriteLine("{0} s: {1} plays {2}{3}", Seconds(gizmo.gameTime),
			source.gameObject.name, source.clip.name, source.loop ? " (loop)" : "");
	}

	static string[] Numbered (string name, int count) {
		return Enumerable.Range(1, count).Select(i => name + " " + i).ToArray();
	}

	static AudioClip[] Clips (params string[] names) {
		return names.Select(n => new AudioClip { name = n }).ToArray();
	}

	static string Seconds (float value) {
		return value.ToString("0.00", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// A prefab: a catcher that only Instantiate copies, out of the scene's frames.
	/// </summary>
	static GameObject Minibot (string name) {
		GameObject minibot = new GameObject(name);
		minibot.AddComponent<MinibotScript>();
		minibot.AddComponent<MeshRenderer>();
		minibot.AddComponent<BoxCollider>();
		minibot.AddComponent<ParticleSystem>();
		minibot.AddComponent<Rigidbody>();
		Engine.objects.Remove(minibot);
		return minibot;
	}

	/// <summary>
	/// A side: its controller, its core at x = 7 on its side, and three spawners, one a lane, at
	/// x = 5; a core's box is tall enough that a catcher held at the 6.1 edge touches it in every
	/// lane.
	/// </summary>
	static PlayerControllerScript Player (string name, bool dirIsRight, bool ai, float side, GameObject gizmoObj, GameObject minibot, GameObject minibot2) {
		GameObject heart = new GameObject(name + "Heart");
		heart.transform.position = new Vector3(7 * side, 0, 0);
		heart.AddComponent<HeartScript>().DirIsRight = dirIsRight;
		heart.AddComponent<MeshRenderer>();
		heart.AddComponent<BoxCollider>().size = new Vector3(1, 6, 1);

		PlayerControllerScript player = new GameObject(name + "cont").AddComponent<PlayerControllerScript>();
		player.DirIsRight = dirIsRight;
		player.AI = ai;
		player.GIZMO_REF = gizmoObj;
		player.HEART_REF = heart;
		player.MinibotPrefab = minibot;
		player.MinibotPrefab2 = minibot2;
		player.spawners = new GameObject[3];
		for (int lane = 0; lane < 3; lane++) {
			player.spawners[lane] = new GameObject(name + "Spawner" + lane);
			player.spawners[lane].transform.position = new Vector3(5 * side, 2 - 2 * lane, 0);
		}
		return player;
	}

	/// <summary>
	/// Key names press those keys in the next frame; "click TEXT" clicks that button in the next
	/// frame; "wait SECONDS" runs that much game time and shows the last frame.
	/// </summary>
	public void Type (string line) {
		string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return;
		}
		if (words[0] == "click") {
			string text = line.Trim().Substring(5).Trim();
			GUI.Drawn button = GUI.drawn.Find(d => d.kind == "button" && d.text == text);
			if (button == null) {
				output.WriteLine("no button \"{0}\" on the screen", text);
			} else {
				click = new Vector3(button.rect.x + button.rect.width / 2, button.rect.y + button.rect.height / 2, 0);
			}
		} else if (words[0] == "wait") {
			Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
			Show();
		} else {
			keys.UnionWith(words);
		}
	}

	public void Wait (float seconds) {
		for (int i = (int)Math.Round(seconds / FRAME); i > 0; i--) {
			Frame();
		}
	}

	public void Frame () {
		Engine.Frame(FRAME, keys, click);
		keys = new HashSet<string>();
		click = null;
	}

	/// <summary>
	/// What the last frame drew, then each core and catcher still shown.
	/// </summary>
	public void Show () {
		output.WriteLine("-- game time {0} s", Seconds(gizmo.gameTime));
		foreach (GUI.Drawn d in GUI.drawn) {
			output.WriteLine("{0} \"{1}\" at {2} {3}", d.kind, d.text.Replace("\n", "\\n"), d.rect, d.color);
		}
		foreach (GameObject o in Engine.objects) {
			Renderer shown = o.GetComponent<Renderer>();
			if (shown != null && shown.enabled) {
				output.WriteLine("{0} at {1} {2}", o.name, o.transform.position, shown.material.color);
			}
		}
	}
}
