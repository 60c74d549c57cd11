/*
 * Drives the example Game host through stub Engine frames the way a player would, feeding keys and
 * clicks with Type and running frames with Frame or Until. Each test builds a fresh Game, which
 * resets the engine's static scene, GUI list and Played hook. Assertions read the printed log, the
 * GUI items drawn in the last frame, the catchers in the scene, and non-public GizmoScript fields
 * through reflection. Meet calls Engine.Frame directly so that a test can pick the frame length.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each job played through the example's scene and frames, as a player would.
/// </summary>
public class GameTests {
	/// <summary>
	/// Values that the tests compare with a controller's selectedColor and a catcher's bottype.
	/// </summary>
	const int RED = 1, BLU = 2, GRN = 3;
	/// <summary>
	/// From full health, 32 drains of 3.125 reach zero.
	/// </summary>
	const float BEAT_DRAIN = 100 / 32f;

	/// <summary>
	/// Collects everything Game prints, including each "plays" line from the Engine.Played hook;
	/// Log reads all of it.
	/// </summary>
	readonly StringWriter output = new StringWriter();
	Game game;

	string Log { get { return output.ToString(); } }
	/// <summary>
	/// Private reads GizmoScript fields by name, so a renamed field makes GetField return null and
	/// the read throws.
	/// </summary>
	float Health { get { return Private<float>("volume_health"); } }
	int Score { get { return Private<int>("score"); } }
	/// <summary>
	/// The first drawn item whose text is "fill", which is the health bar texture; null when the
	/// last frame did not draw it.
	/// </summary>
	GUI.Drawn Fill { get { return GUI.drawn.Find(d => d.text == "fill"); } }
	/// <summary>
	/// The scene's catchers, in order of creation; the prefabs are left out because Minibot removes
	/// them from Engine.objects.
	/// </summary>
	List<MinibotScript> Catchers { get { return Engine.objects.Select(o => o.GetComponent<MinibotScript>()).Where(m => m != null).ToList(); } }

	/// <summary>
	/// The first frame's OnGUI puts the menu buttons into GUI.drawn, where Type finds the button;
	/// the second frame delivers the click.
	/// </summary>
	void Start (bool twoPlayers, string button = "Start Game") {
		game = new Game(twoPlayers, output);
		game.Frame();
		game.Type("click " + button);
		game.Frame();
	}

	T Private<T> (string field) {
		return (T)typeof(GizmoScript).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game.gizmo);
	}

	bool Drawn (string kind, string text) {
		return GUI.drawn.Any(d => d.kind == kind && d.text == text);
	}

	/// <summary>
	/// Whole frames only, so it stops up to one frame past gameTime; tests therefore bracket an
	/// event, as with 0.45 and 0.55.
	/// </summary>
	void Until (float gameTime) {
		while (game.gizmo.gameTime < gameTime) {
			game.Frame();
		}
	}

	/// <summary>
	/// Runs frames until the beat's timer lies in [from, from + 0.02).
	/// </summary>
	void Beat (float from) {
		// Runs at least one frame even when the timer already lies in the window.
		do {
			game.Frame();
		} while (game.gizmo.beat_timer < from || game.gizmo.beat_timer >= from + 0.02f);
	}

	/// <summary>
	/// Launches at that beat phase and runs frames of that length to the one in which the left
	/// catcher's hit counts; gives that frame's change of health, less any beat's drain, and of score.
	/// </summary>
	Tuple<float, int> Meet (string keys, float phase, float frame = Game.FRAME) {
		Beat(phase);
		game.Type(keys);
		game.Frame();
		// The newest left catcher, since P1 is built with DirIsRight true.
		MinibotScript bot = Catchers.Last(c => c.DirIsRight);
		while (true) {
			float health = Health, beat = game.gizmo.beat_timer;
			int score = Score;
			// No keys and no click, so input typed for Game's next frame stays pending.
			Engine.Frame(frame, new string[0], null);
			if (bot.hp <= 0) {
				// A falling beat_timer means a beat wrapped in this frame, so its drain is added
				// back. Example: health 96.875 before and 98.75 after gives 98.75 - 96.875 + 3.125
				// = 5.
				float drained = game.gizmo.beat_timer < beat ? BEAT_DRAIN : 0;
				return Tuple.Create((float)Math.Round(Health - health + drained, 3), Score - score);
			}
		}
	}

	[Fact]
	public void StartGamePlaysTheMusicStagesAndShowsTheScore () {
		game = new Game(false, output);
		game.Frame();
		Assert.True(Drawn("texture", "TexLogo"));
		game.Type("click Start Game");
		game.Frame();
		Assert.EndsWith("Gizmo plays warmup\n", Log);
		// Each pair of Until calls brackets an event: intro near 0.5 s, the score label near 6.5
		// s, the main loop near 16.5 s.
		Until(0.45f);
		Assert.DoesNotContain("intro", Log);
		Until(0.55f);
		Assert.Contains("MusicSpeaker plays intro\n", Log);
		Until(6.45f);
		Assert.False(Drawn("label", "Score: 0"));
		Until(6.55f);
		Assert.True(Drawn("label", "Score: 0"));
		Until(16.45f);
		Assert.DoesNotContain("main loop", Log);
		Until(16.55f);
		Assert.Contains("MusicSpeaker plays main loop (loop)", Log);
	}

	[Fact]
	public void HowToPlayStepsByTimeThenByScoreAndBeginsAMatch () {
		Start(false, "How To Play");
		Assert.Contains("MusicSpeaker plays tutorial loop", Log);
		Assert.Contains("Gizmo plays tutorial 1", Log);
		Until(3.9f);
		Assert.True(Drawn("label", "You're on the left!"));
		Until(4.1f);
		Assert.True(Drawn("label", "Q, A, and Z:\nChange your color."));
		Until(8.1f);
		Assert.True(Drawn("label", "W, S, and X:\nLaunch a Catcher of your color!"));
		Until(15.9f);
		Assert.Empty(Catchers);
		Assert.DoesNotContain("tutorial 2", Log);
		Until(16.6f);
		Assert.Contains("Gizmo plays tutorial 2", Log);
		Until(17.6f);
		Assert.Contains(Catchers, c => !c.DirIsRight);

		List<Tuple<string, int>> spoken = new List<Tuple<string, int>>();
		Engine.Played += source => spoken.Add(Tuple.Create(source.clip.name, Score));
		// Launches in all three lanes every half second until the begin button shows, stopping at
		// 120 s.
		while (!Drawn("button", "Ready? Click Here to Begin!") && game.gizmo.gameTime < 120) {
			game.Type("w s x");
			game.Wait(0.5f);
		}
		Assert.Equal(new[] { "tutorial 3", "tutorial 4", "tutorial 5", "tutorial 6" }, spoken.Select(s => s.Item1));
		int[] steps = { 500, 1000, 2000, 3000 };
		for (int i = 0; i < steps.Length; i++) {
			// Each later tutorial line must play after the score passes its step, but no more than
			// 400 above it.
			Assert.InRange(spoken[i].Item2, steps[i] + 1, steps[i] + 400);
		}
		game.Type("click Ready? Click Here to Begin!");
		game.Frame();
		Assert.False(game.gizmo.tutorial);
		Assert.EndsWith("Gizmo plays warmup\n", Log);
	}

	[Theory]
	[InlineData(false, "q a z", "w s x")]
	[InlineData(true, "o l .", "i k ,")]
	public void KeysPickColourAndLaneAndLaunchOnlyAfterWarmup (bool right, string colourKeys, string laneKeys) {
		Start(right);
		PlayerControllerScript player = right ? game.P2 : game.P1;
		string[] colours = colourKeys.Split(' '), lanes = laneKeys.Split(' ');
		// The middle colour key is expected to give GRN, and the first lane key lane 0.
		game.Type(colours[1] + " " + lanes[0]);
		game.Frame();
		Assert.Equal(GRN, player.selectedColor);
		Assert.Equal(0, player.selectedLane);
		Until(16.4f);
		Assert.Empty(Catchers);

		Until(17f);
		int[] types = { RED, GRN, BLU };
		// The expected material colour for each entry of types, in the same order.
		Color[] shades = { new Color(215f/256f,51f/256f,215f/256f), new Color(215f/256f,215f/256f,51f/256f), new Color(51f/256f,215f/256f,215f/256f) };
		for (int i = 0; i < 3; i++) {
			game.Type(colours[i] + " " + lanes[i]);
			game.Frame();
			// The clone made in the first frame takes part in frames only from the second one.
			game.Frame();
			MinibotScript bot = Catchers.Last();
			Assert.Equal(right ? "Minibot2(Clone)" : "Minibot(Clone)", bot.gameObject.name);
			Assert.Equal(types[i], bot.bottype);
			// The lane's spawner height, 2, 0 or -2, as set in Game.Player.
			Assert.Equal(2 - 2 * i, bot.transform.position.y);
			Assert.Equal(shades[i], bot.renderer.material.color);
		}
	}

	[Theory]
	[InlineData("How To Play")]
	[InlineData("Start Game")]
	public void AiChangesColourAndLaunchesInTurnWithinTheLanes (string button) {
		Start(false, button);
		List<MinibotScript> launched = new List<MinibotScript>();
		List<float> times = new List<float>();
		while (game.gizmo.gameTime < 116) {
			// Healing every frame keeps the left side alive for the whole run, so only the AI's
			// launches are measured.
			game.gizmo.Heal(true);
			game.Frame();
			foreach (MinibotScript bot in Catchers.Where(c => !c.DirIsRight).Except(launched).ToList()) {
				launched.Add(bot);
				times.Add(game.gizmo.gameTime);
			}
		}
		// About one launch a second, which the gaps checked below confirm.
		Assert.InRange(launched.Count, 95, 101);
		for (int i = 1; i < times.Count; i++) {
			Assert.InRange(times[i] - times[i - 1], 0.95f, 1.05f);
		}
		Assert.All(launched, bot => Assert.Contains(bot.transform.position.y, new[] { 2f, 0f, -2f }));
		Assert.True(launched.Select(bot => bot.bottype).Distinct().Count() >= 2);
	}

	[Fact]
	public void SpaceOnTheBeatInTheWarmupBuildsTheCombo () {
		Start(false);
		Until(5f);
		// A press on the beat at 5 s is expected to add nothing to the combo; one at 9 s adds one.
		Beat(0f);
		game.Type("space");
		game.Frame();
		Assert.Equal(0, Private<int>("combocounter"));

		Until(9f);
		Beat(0f);
		game.Type("space");
		game.Frame();
		Assert.Equal(1, Private<int>("combocounter"));
		Beat(0.25f);
		game.Type("space");
		game.Frame();
		Assert.Equal(1, Private<int>("combocounter"));
		Beat(0f);
		game.Type("space");
		game.Frame();
		Assert.True(Drawn("label", "COMBO x2"));
	}

	[Fact]
	public void CatchersMeetingHealScoreAndDamage () {
		Start(true);
		Until(17f);
		// Expected health and score for each meeting, taken at beat phase 0.2 or 0, on 1/60 s or
		// 0.05 s frames.
		Assert.Equal(Tuple.Create(5f, 100), Meet("w i", 0.2f));
		Assert.Equal(Tuple.Create(10f, 200), Meet("w i", 0f));
		Assert.Equal(Tuple.Create(-5f, 0), Meet("x", 0.2f));
		Assert.Equal(1, Private<int>("combocounter"));
		Assert.Equal(Tuple.Create(0f, 200), Meet("s l k", 0.2f));
		Assert.Equal(Tuple.Create(5f, 200), Meet("q w o i", 0.2f, 0.05f));
	}

	[Fact]
	public void HealthDrainsABeatAtATimeToGameOverThenTryAgainRestarts () {
		Start(true);
		AudioSource music = game.gizmo.MusicSpeaker.GetComponent<AudioSource>();
		Until(16.6f);
		Assert.Equal(100f, Health);
		Beat(0f);
		Assert.Equal(100f - BEAT_DRAIN, Health);

		foreach (string line in new[] { "gameover 1", "gameover 2" }) {
			while (!game.gizmo.gameover) {
				game.Frame();
			}
			// Game over is expected about 16 s after the drain begins near 16.5 s.
			Assert.InRange(game.gizmo.gameTime, 32.4f, 32.6f);
			game.Wait(1f);
			Assert.True(music.pitch < 1f);
			game.Wait(2.9f);
			Assert.DoesNotContain(line, Log);
			Assert.False(Drawn("button", "Try Again?"));
			game.Wait(0.2f);
			Assert.EndsWith("Gizmo plays " + line + "\n", Log);
			Assert.True(Drawn("button", "Try Again?"));
			game.Type("click Try Again?");
			game.Frame();
			Assert.False(game.gizmo.gameover);
			Assert.Equal(1f, music.pitch);
			Assert.EndsWith("Gizmo plays warmup\n", Log);
			// With the score raised, the second round expects "gameover 2" instead.
			game.gizmo.Score(20000, false);
		}
	}

	[Fact]
	public void DifficultyRisesEvery48SecondsAndCatchersSpeedUp () {
		Start(true);
		Until(17f);
		string[] pairs = { "w i", "s k", "x ," };
		for (int i = 0; game.gizmo.gameTime < 64.4f; i++) {
			game.Type(pairs[i % 3]);
			game.Wait(0.5f);
			// Catchers move at 2 while difficulty is 0 and at 3 once it is 1.
			Assert.Equal(2f, Catchers.Last(c => c.DirIsRight).rigidbody.velocity.x);
		}
		Assert.Equal(0, game.gizmo.difficulty);
		Until(64.6f);
		Assert.Equal(1, game.gizmo.difficulty);
		Assert.False(game.gizmo.gameover);
		game.Type("w");
		game.Frame();
		game.Frame();
		Assert.Equal(3f, Catchers.Last().rigidbody.velocity.x);
	}

	[Fact]
	public void CheckInsPraiseAtHalfHealthOrMoreAndWarnBelow () {
		Start(true);
		Until(20f);
		game.gizmo.Heal(true);
		Until(24.4f);
		Assert.DoesNotContain("praise", Log);
		Until(24.6f);
		Assert.Contains("Gizmo plays praise", Log);
		Until(32.4f);
		Assert.DoesNotContain("warning", Log);
		Until(32.6f);
		Assert.Contains("Gizmo plays warning", Log);
	}

	[Fact]
	public void HudStepsTheShownScoreAndSizesTheHealthBar () {
		Start(true);
		Until(12.5f);
		// The bar is 4.96 wide per point of health: 496 at 100, and 471.2 after Damage leaves 95.
		Assert.InRange(Fill.rect.width, 4.96f * 45, 4.96f * 55);
		Until(16.7f);
		Assert.Equal(496f, Fill.rect.width);
		game.gizmo.Damage();
		game.Frame();
		Assert.Equal(4.96f * 95, Fill.rect.width);

		game.gizmo.Score(2500, false);
		game.Frame();
		// The shown score is expected to rise by 100 a frame, then by 10 once near the real score.
		Assert.True(Drawn("label", "Score: 100"));
		game.Wait(15 * Game.FRAME);
		Assert.True(Drawn("label", "Score: 1600"));
		game.Frame();
		Assert.True(Drawn("label", "Score: 1610"));
		game.Wait(5f);
		Assert.True(Drawn("label", "Score: 2500"));
	}

	[Fact]
	public void CoreColourFollowsTheSelectedColourAndTheBeat () {
		Start(false);
		Material core = game.P1.HEART_REF.GetComponent<MeshRenderer>().material;
		game.Frame();
		// Before any key the green channel follows the beat; after "a" the blue one does, and
		// after "z" the red one.
		Assert.Equal(new Color(215f/256f, game.gizmo.beat_timer, 215f/256f), core.color);
		game.Type("a");
		game.Frame();
		game.Frame();
		Assert.Equal(new Color(215f/256f, 215f/256f, game.gizmo.beat_timer), core.color);
		game.Type("z");
		game.Frame();
		game.Frame();
		Assert.Equal(new Color(game.gizmo.beat_timer, 215f/256f, 215f/256f), core.color);
	}
}
