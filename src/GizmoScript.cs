/*
 * Runs each round of a beat-timed game: the menu, a tutorial, or a match with a shared clock, a
 * health meter drained on the beat, a score with a combo multiplier, voice clips and the HUD.
 * Start and the menu buttons reset state through InitializeAllTheThings, and then StartGame or
 * StartTutorial choose clips and set the menu and tutorial flags that steer Update and OnGUI.
 * Other scripts read gameTime, beat_timer, difficulty, tutorial and gameover, and call Heal,
 * Damage and Score when catchers collide. Update advances the timers and music stages, and OnGUI
 * draws from the same timers, so both must share thresholds such as 8.5 and 16.5 seconds.
 */
using UnityEngine;

public class GizmoScript : MonoBehaviour {
	
	// Variables
	public GameObject P1cont;
	public GameObject P2cont;
	public GameObject MusicSpeaker;
	public AudioClip[] MusicQueue;
	public AudioClip[] Praises;
	public AudioClip[] Warnings;
	public AudioClip[] TutorialMsgs;
	public AudioClip[] Gameovers;

	public Texture2D bothud;
	public Texture2D fill;
	public Texture2D fill2;
	public Texture2D TexWarmup;
	public Texture2D TexStart;
	public Texture2D TexLogo;
	public bool gameover;

	private AudioSource MAS_ref;
	private AudioSource AAS_ref;

	private bool playMusic;
	/// <summary>
	/// 0 before the intro clip, 1 while the intro plays, 2 once the looping main track runs; health
	/// drains only in 2.
	/// </summary>
	private int musicState;

	public float gameTime;
	private float checkintimer;
	/// <summary>
	/// Seconds into the current half-second beat; Update takes 0.5 off when it reaches 0.5, so
	/// leftover time carries into the next beat.
	/// </summary>
	public float beat_timer;
	private float volume_health;
	/// <summary>
	/// What the bar draws; it lags volume_health while the intro refill animates it.
	/// </summary>
	private float volume_display_health;
	/// <summary>
	/// Set to 0.25 by Damage; while positive the bar is drawn in random colours.
	/// </summary>
	private float volume_flickertimer;

	private float difficultybumptimer;
	public int difficulty;

	private int score;
	private int display_score;
	private int combocounter;

	public GUIStyle scoreStyle;

	private bool gameoverplayed;
	/// <summary>
	/// Zeroed when health first reaches zero; drives the 4-second fade, the game-over clip and the
	/// retry button.
	/// </summary>
	public float gameovertimer;

	public bool menu;
	public bool tutorial;
	private int tutorialstate;

	public GameObject[] VFXObjs;
	/// <summary>
	/// Number of VFXObjs entries restarted on reset; must not exceed the array length.
	/// </summary>
	public int NUM_VFX_OBJS;

	// Use this for initialization
	void Start () {
		// The speaker carries music; this object's own source plays cue and voice clips.
		MAS_ref = (AudioSource)MusicSpeaker.GetComponent("AudioSource");
		AAS_ref = (AudioSource)GetComponent("AudioSource");

		menu = true;
		tutorial = false;
		InitializeAllTheThings();
	}
	
	// Update is called once per frame
	void Update () {
		// These advance in every mode, menu included; InitializeAllTheThings zeroes them so each
		// round's timeline starts at zero.
		gameTime+=Time.deltaTime;
		checkintimer+=Time.deltaTime;
		volume_flickertimer-=Time.deltaTime;
		beat_timer+=Time.deltaTime;

		gameovertimer+=Time.deltaTime;
		difficultybumptimer+=Time.deltaTime;
		
		if(tutorial){
			combocounter=0; //it's impossible!
			if(beat_timer >= 0.5f){
				beat_timer -= 0.5f;
				// 100/32 = 3.125 per half-second beat, so a full bar empties in 16 s.
				volume_health -= 100/32f; //always loses health at default rate
			}
			volume_display_health = volume_health;

			// Steps 0 to 2 advance at 4, 8 and 16 s, steps 3 to 6 at score thresholds, each
			// playing the next clip, so TutorialMsgs needs six clips; step 7 is left by OnGUI's
			// button.
			switch(tutorialstate){
				case 0:
					if(gameTime > 4){
						tutorialstate++;
					}
					break;
				case 1:
					if(gameTime > 8){
						tutorialstate++;
					}
					break;
				case 2:
					if(gameTime > 16){
						tutorialstate++;
						AAS_ref.clip=TutorialMsgs[1];
						AAS_ref.Play();

						volume_health = 80;
						volume_display_health = 80;
					}
					break;
				case 3:
					if(score > 500){
						tutorialstate++;
						AAS_ref.clip=TutorialMsgs[2];
						AAS_ref.Play();
					}
					break;
				case 4:
					if(score > 1000){
						tutorialstate++;
						AAS_ref.clip=TutorialMsgs[3];
						AAS_ref.Play();
					}
					break;
				case 5:
					if(score > 2000){
						tutorialstate++;
						AAS_ref.clip=TutorialMsgs[4];
						AAS_ref.Play();
					}
					break;
				case 6:
					if(score > 3000){
						tutorialstate++;
						AAS_ref.clip=TutorialMsgs[5];
						AAS_ref.Play();
					}
					break;
			}
		}
		else if(!menu){
			//MUSIC
			if(playMusic){
				// At 0.5 s the intro clip MusicQueue[1] starts on the speaker after the start cue.
				if(gameTime >= 0.5f && musicState == 0){
					MAS_ref.Stop();
					MAS_ref.clip = MusicQueue[1];
					MAS_ref.Play();
					musicState = 1;
				}
				// From 8.5 s the shown bar climbs 12.5 per second, so from 0 it reaches 100 at
				// 16.5 s; after 16.6 s it mirrors volume_health.
				if(gameTime >= (8.0f+0.5f) && musicState == 1){
					volume_display_health += 12.5f * Time.deltaTime;
					if(volume_display_health > 100)
						volume_display_health = 100;
				}
				else if(gameTime > (8.0f+8.6f)){
					volume_display_health = volume_health;
				}
				// Stage 2 restarts health, the beat clock and the difficulty timer together with
				// the main track; checkintimer at -1 puts the first voice check 8 s later.
				if(gameTime > (8.0f+8.5f) && musicState == 1){
					MAS_ref.Stop();
					MAS_ref.clip = MusicQueue[2];
					MAS_ref.loop = true;
					MAS_ref.Play();
					musicState = 2;
					checkintimer = -1.0f;
					beat_timer = 0.0f;

					volume_health = 100;
					
					difficultybumptimer = 0;
				}
				
				// The beat wraps in every stage, but health drains only in stage 2.
				if(beat_timer >= 0.5f && playMusic){
					beat_timer -= 0.5f;
					if(musicState == 2)
						volume_health -= 100/32f; //always loses health at default rate
				}
				
				// The shown score steps toward the real one by an amount set by the gap: shown
				// 1000, score 1250, gap 250, so it rises 10 a frame until the gap is below 100,
				// then 1.
				if (display_score != score){
					int scorediff = score - display_score;
					int posOrNeg = 1;
					if (scorediff < 0){
						posOrNeg = -1;
					}
					if (Mathf.Abs(scorediff) < 100){
						display_score += 1*posOrNeg;
					}
					else if (Mathf.Abs(scorediff) < 1000){
						display_score += 10*posOrNeg;
					}
					else if (Mathf.Abs(scorediff) < 10000){
						display_score += 100*posOrNeg;
					}
					else{
						display_score += 1000*posOrNeg;
					}
				}
				
				if(difficultybumptimer >= 48.0f){ //A LOT OF MAGIC NUMBERS, BE CAREFUL HERE
					difficultybumptimer -= 48.0f;
					// Minibots move at difficulty + 2, so each 48 s of play speeds them up by one
					// unit.
					difficulty++;
				}

			}
			
			// Fires every 8 s in stage 2; health at 50 or more picks a praise, else a warning.
			// Integer Random.Range(0,4) yields 0 to 3, so each array needs four clips.
			if(checkintimer >= 7.0f && musicState == 2 && !gameover){
				AAS_ref.Stop();
				if(volume_health >= 50.0f){
					AAS_ref.clip = Praises[Random.Range(0,4)];
				}
				else{
					AAS_ref.clip = Warnings[Random.Range(0,4)];
				}
				AAS_ref.Play();
				checkintimer = -1.0f;
			}
			
			// Four seconds after the end one clip plays, picked by score band below 10000, 100000
			// or 500000 or above; gameoverplayed keeps it to once a round.
			if(gameover && gameovertimer > 4.0f && !gameoverplayed){
				AAS_ref.Stop();
				if(score < 10000){
					AAS_ref.clip = Gameovers[0];
				}
				else if(score < 100000){
					AAS_ref.clip = Gameovers[1];
				}
				else if(score < 500000){
					AAS_ref.clip = Gameovers[2];
				}
				else{
					AAS_ref.clip = Gameovers[3];
				}
				AAS_ref.Play();
				gameoverplayed = true;
			}
			
			// The first frame at zero health starts the fade timer; afterwards the pitch sinks
			// 0.1/32 per frame until it is no longer above zero.
			if(volume_health <= 0.0f){
				if(!gameover){
					gameovertimer = 0;
				}
				gameover = true;
				if(MAS_ref.pitch > 0.0f){
					MAS_ref.pitch -= 0.1f/32f;
				}
			}
		}
	}
	
	/// <summary>
	/// Adds 10 for a shining catch and 5 otherwise, capped at 100.
	/// </summary>
	public void Heal(bool shining){
		if(shining){
			volume_health += 10;
		}
		else{
			volume_health += 5;
		}
		if(volume_health > 100){
			volume_health = 100;
		}
	}
	
	/// <summary>
	/// Takes 5 health, floored at 0, and starts the bar flicker; Update ends the match on its next
	/// frame if health is 0.
	/// </summary>
	public void Damage(){
		volume_health -= 5;
		if(volume_health < 0){
			volume_health = 0;
		}
		volume_flickertimer=0.25f;
	}
	
	/// <summary>
	/// A combo hit raises the multiplier, any other hit resets it to 1 before points are added:
	/// after a plain hit of 100, two combo hits of 100 add 200 and 300.
	/// </summary>
	public void Score(int points,bool combo){
		if(combo){
			combocounter++;
		}
		else {
			combocounter = 1;
		}
		score += points * (combocounter);
	}
	
	/// <summary>
	/// Called from Start, StartGame and StartTutorial; needs MAS_ref assigned first. Display health
	/// starts at 0 so the intro refill can animate it.
	/// </summary>
	private void InitializeAllTheThings(){
		score = 0;
		difficulty = 0;
		display_score = 0;
		combocounter = 0;
		
		difficultybumptimer = 0;
		
		volume_display_health = 0;
		volume_flickertimer = 0;
		beat_timer = 0;
		checkintimer = 0;
		volume_health = 100;
		gameTime = 0;
		
		
		musicState = 0;
		gameover = false;
		gameoverplayed = false;
		
		// Undoes the game-over pitch slide.
		MAS_ref.pitch = 1.0f;
		
		PlayerControllerScript PCS_ref;
		PCS_ref = (PlayerControllerScript)P1cont.GetComponent("PlayerControllerScript");
		// Both players return to colour 1, which PlayerControllerScript calls RED.
		PCS_ref.selectedColor = 1;
		PCS_ref = (PlayerControllerScript)P2cont.GetComponent("PlayerControllerScript");
		PCS_ref.selectedColor = 1;

		playMusic = true;

		for(int i = 0; i < NUM_VFX_OBJS; i++){
			ParticleSystem PS_ref = (ParticleSystem)VFXObjs[i].GetComponent("ParticleSystem");
			// Stop then Play restarts each effect from the beginning.
			PS_ref.Stop();
			PS_ref.Play();
		}
	}
	
	void StartGame(){
		InitializeAllTheThings();
		
		AAS_ref.Stop();
		MAS_ref.Stop();
		// The start cue goes to the voice source; the speaker stays silent until Update plays the
		// intro at 0.5 s, and loop off makes the intro play once.
		AAS_ref.clip = MusicQueue[0];
		AAS_ref.Play();
		MAS_ref.loop = false;
		menu = false;
		tutorial = false;
	}

	void StartTutorial(){
		InitializeAllTheThings();

		AAS_ref.Stop();
		MAS_ref.Stop();
		// The tutorial branch of Update never touches the speaker, so this loop runs for the whole
		// tutorial.
		MAS_ref.clip = MusicQueue[3];
		MAS_ref.Play();
		MAS_ref.loop = true;
		AAS_ref.clip = TutorialMsgs[0];
		AAS_ref.Play();

		menu = false;
		tutorial = true;

		tutorialstate = 0;
	}
	
	void OnGUI(){
		float labelx = ((Screen.width/2f)-(256f));

		// Puts the 512x128 panel, centred horizontally, with its bottom 16 px above the screen's
		// bottom edge.
		float labely = Screen.height - (128) - 16;
		
		
		if(!menu && !tutorial){
			// At 4.96 px per point the bar is 496 px wide at 100; its colour runs from green when
			// full to red when empty, unless the damage flicker is on.
			if(gameTime > 8.5f && volume_display_health > 0){
				if(volume_flickertimer > 0){
					GUI.color = new Color(Random.Range(0f,1f),Random.Range(0f,1f),Random.Range(0f,1f));
				}
				else{
					GUI.color = new Color(1f-volume_display_health/100f,volume_display_health/100f,0.2f);
				}
				GUI.DrawTexture(new Rect(labelx+8f,labely+58f,4.96f*volume_display_health,40),fill);
				GUI.color = Color.white;
			}
			
			// Drawn after the bar, so the panel texture lies over it.
			if(gameTime > 6.5f){
				if(gameTime < 7.5f){
					// Over 6.5 to 7.5 s the panel eases up from 300 pixels below its resting place
					// to rest, following a squared curve.
					GUI.DrawTexture(new Rect(labelx,labely+300f*(gameTime - 7.5f)*(gameTime - 7.5f),512,128),bothud);
				}
				else{
					GUI.DrawTexture(new Rect(labelx,labely,512,128),bothud);
				}
			}
			
			if(gameover){
				// Alpha is gameovertimer/4, fully opaque at 4 s, when the retry button appears.
				GUI.color = new Color(1,1,1,gameovertimer/4);
				GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),fill2);
				GUI.color = Color.white;
				
				if(gameovertimer > 4){
					if(GUI.Button(new Rect(Screen.width/2-150, Screen.height/2-25, 300, 50), "Try Again?",scoreStyle)) {
						StartGame();
					}
				}
			}
			
			
			// The score label slides in with the panel; from 8.5 to 16.5 s it gives way to the
			// flashing tap prompt, the same window in which PlayerControllerScript counts Space
			// presses.
			if(gameTime > 6.5f){
				if(gameTime < 7.5f){
					GUI.Label(new Rect(labelx,labely+300f*(gameTime - 7.5f)*(gameTime - 7.5f),512,64), "Score: "+display_score.ToString(),scoreStyle);
					GUI.DrawTexture(new Rect(labelx,labely+300f*(gameTime - 7.5f)*(gameTime - 7.5f),512,128),bothud);
				}
				else if(gameTime < (8.0f+0.5f) || gameTime > (8.0f+8.5)){
					GUI.Label(new Rect(labelx,labely,512,64), "Score: "+display_score.ToString(),scoreStyle);
				}
				else{
					GUI.color = new Color(Random.Range(0f,1f),Random.Range(0f,1f),Random.Range(0f,1f));
					GUI.Label(new Rect(labelx,labely,512,64), "TAP SPACE TO  THE BEAT TO BUILD COMBO!!!",scoreStyle);
					GUI.color = Color.white;
				}
			}
			
			// Shows once the multiplier passes 1, over the top strip of the panel.
			if(combocounter > 1){
				GUI.color = new Color(Random.Range(0f,1f),Random.Range(0f,1f),Random.Range(0f,1f));
				GUI.Label(new Rect(labelx,labely,512,24), "COMBO x"+(combocounter.ToString()),scoreStyle);
				GUI.color = Color.white;
			}
			
			// Warmup banner from 0.5 to 3.5 s; the start banner from 16.5 to 17.5 s, as the main
			// track begins.
			if(gameTime > 0.5f && gameTime < (0.5f+3.0f)){
				GUI.color = new Color(Random.Range(0f,1f),Random.Range(0f,1f),Random.Range(0f,1f));
				GUI.DrawTexture(new Rect(labelx+128,(Screen.height/2)-32,256f,64f),TexWarmup);
				GUI.color = Color.white;
			}
			if(gameTime > (0.5f+16.0f) && gameTime < (0.5f+16.0f+1.0f)){
				GUI.color = new Color(Random.Range(0f,1f),Random.Range(0f,1f),Random.Range(0f,1f));
				GUI.DrawTexture(new Rect(labelx+128,(Screen.height/2)-32,256f,64f),TexStart);
				GUI.color = Color.white;
			}
		}
		if(menu){
			GUI.DrawTexture(new Rect((Screen.width/2)-256, (Screen.height/2)-128, 512, 64),TexLogo);
			if(GUI.Button(new Rect(Screen.width/2-150, Screen.height/2+25, 300, 50), "Start Game",scoreStyle)) {
				StartGame();
			}
			if(GUI.Button(new Rect(Screen.width/2-150, Screen.height/2+125, 300, 50), "How To Play",scoreStyle)) {
				StartTutorial();
			}
		}

		if(tutorial){
			// Steps 3 to 6 show no caption; their clips carry the guidance.
			switch(tutorialstate){
				case 0:
					GUI.Label(new Rect(labelx+128,(Screen.height/2)-32,256f,64f), "You're on the left!",scoreStyle);
					GUI.Label(new Rect(labelx,(Screen.height/2)-128,128f,64f), "<-- YOU!",scoreStyle);
					break;
				case 1:
					GUI.Label(new Rect(labelx+128,(Screen.height/2)-32,256f,64f), "Q, A, and Z:\nChange your color.",scoreStyle);
					break;
				case 2:
					GUI.Label(new Rect(labelx+128,(Screen.height/2)-32,256f,64f), "W, S, and X:\nLaunch a Catcher of your color!",scoreStyle);
					break;
				case 3:
					break;
				case 4:
					break;
				case 5:
					break;
				case 6:
					break;
				case 7:
					if(GUI.Button(new Rect(labelx, (Screen.height/2)+64, 512, 32), "Ready? Click Here to Begin!",scoreStyle)) {
						StartGame();
					}
					break;
			}

			// From step 4 the bar and panel are drawn as in a match, with no slide-in.
			if(tutorialstate >= 4){
				if(volume_display_health > 0){
					if(volume_flickertimer > 0){
						GUI.color = new Color(Random.Range(0f,1f),Random.Range(0f,1f),Random.Range(0f,1f));
					} 
					else{
						GUI.color = new Color(1f-volume_display_health/100f,volume_display_health/100f,0.2f);
					}
					GUI.DrawTexture(new Rect(labelx+8f,labely+58f,4.96f*volume_display_health,40),fill);
					GUI.color = Color.white;
				}
				GUI.DrawTexture(new Rect(labelx,labely,512,128),bothud);
			}
		}
	}
}
