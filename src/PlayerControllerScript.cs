/*
 * Runs one side's player: a heart that shows the selected colour and pulses with GizmoScript's
 * beat_timer, plus input or AI that picks a colour and a lane. SpawnMinibot launches a catcher
 * from that lane's spawner and hands it the colour, the direction and the shared GizmoScript. The
 * left side (DirIsRight) reads Q/A/Z, W/S/X and Space, and the other side reads O/L/. and I/K/,.
 * With AI set, a side acts once per beat, alternating between changing colour and launching.
 */
using UnityEngine;

public class PlayerControllerScript : MonoBehaviour {
	
	const int HEART = 0;
	const int RED = 1;
	const int BLU = 2;
	const int GRN = 3;
	
	const int NUM_LANES = 3;
	
	public bool DirIsRight;
	public bool AI;
	public int AILevel;
	public int selectedLane;
	public int selectedColor;
	
	public GameObject GIZMO_REF;
	private GizmoScript GS_REF;
	
	public GameObject HEART_REF;
	private MeshRenderer HEARTMR_REF;
	
	public GameObject MinibotPrefab;
	public GameObject MinibotPrefab2;
	public GameObject[] spawners;
	
	bool AI_swapcolor;
	/// <summary>
	/// Set when the AI acts in the first 0.1 s of a beat and cleared after 0.4 s, giving one action
	/// per half-second beat.
	/// </summary>
	bool AI_acted_this_beat;
	float beattimer;
	
	// Use this for initialization
	void Start () {
		selectedLane = 1;
		selectedColor = RED;

		HEARTMR_REF = (MeshRenderer)HEART_REF.GetComponent("MeshRenderer");
		GS_REF = (GizmoScript)GIZMO_REF.GetComponent("GizmoScript"); //for sound playback & difficulty adjustment
	}

	// Update is called once per frame
	void Update () {
		// The channel fed by beat_timer rises from 0 toward 0.5 over each beat, making the heart
		// pulse; the default case lifts all three channels from 0.5 to 1.
		switch(selectedColor){
			case RED:
				HEARTMR_REF.material.SetColor("_Color", new Color(215f/256f,GS_REF.beat_timer,215f/256f));
				break;
			case GRN:
				HEARTMR_REF.material.SetColor("_Color", new Color(215f/256f,215f/256f,GS_REF.beat_timer));
				break;
			case BLU:
				HEARTMR_REF.material.SetColor("_Color", new Color(GS_REF.beat_timer,215f/256f,215f/256f));
				break;
			default:
				HEARTMR_REF.material.SetColor("_Color", new Color(GS_REF.beat_timer+0.5f,GS_REF.beat_timer+0.5f,GS_REF.beat_timer+0.5f));
				break;
		}
		
		if(!AI){
			if(DirIsRight){ //LEFT PLAYER
				if(Input.GetKeyDown("q")){
					selectedColor = RED;
				}
				if(Input.GetKeyDown("a")){
					selectedColor = GRN;
				}
				if(Input.GetKeyDown("z")){
					selectedColor = BLU;
				}
				if(Input.GetKeyDown("w")){
					selectedLane = 0;
					SpawnMinibot();
				}
				if(Input.GetKeyDown("s")){
					selectedLane = 1;
					SpawnMinibot();
				}
				if(Input.GetKeyDown("x")){
					selectedLane = 2;
					SpawnMinibot();
				}
				
				// Space counts only from 8.5 to 16.5 s, the window where OnGUI shows the tap
				// prompt.
				if(GS_REF.gameTime > (8.0f+0.5f) && GS_REF.gameTime < (16.0f+0.5f) && Input.GetKeyDown(KeyCode.Space)){
					// Presses up to 0.15 s after a beat or 0.05 s before the next count as on the beat.
					if(GS_REF.beat_timer < 0.15f || GS_REF.beat_timer > 0.45f){
						GS_REF.Score(0, true); //on the beat builds combo
					}
				}
			}
			else{ //RIGHT PLAYER
				if(Input.GetKeyDown("o")){
					selectedColor = RED;
				}
				if(Input.GetKeyDown("l")){
					selectedColor = GRN;
				}
				if(Input.GetKeyDown(".")){
					selectedColor = BLU;
				}
				if(Input.GetKeyDown("i")){
					selectedLane = 0;
					SpawnMinibot();
				}
				if(Input.GetKeyDown("k")){
					selectedLane = 1;
					SpawnMinibot();
				}
				if(Input.GetKeyDown(",")){
					selectedLane = 2;
					SpawnMinibot();
				}
			}
		} else {
			if(GS_REF.tutorial){
				// In the tutorial the AI starts only after the timed steps end at 16 s.
				if(GS_REF.gameTime > 16){
					int iRand1=Random.Range(0,3);
					if(GS_REF.beat_timer < 0.1f && !AI_acted_this_beat){
						AI_acted_this_beat = true;
						// At difficulty 0 the AI only swaps between red and blue, with a 1 in 3
						// chance and never green; later it picks any of the three colours.
						if(AI_swapcolor){
							if(GS_REF.difficulty == 0){ //for tutorial
								switch(selectedColor){
									case RED:
										if(iRand1 == 0)
											selectedColor = BLU;
										break;
									case BLU:
										if(iRand1 == 0)
											selectedColor = RED;
										break;
								}
								AI_swapcolor = !AI_swapcolor;
							} else {
								switch(iRand1){
									case 0:
										selectedColor = RED;
										break;
									case 1:
										selectedColor = BLU;
										break;
									case 2:
										selectedColor = GRN;
										break;
								}
								AI_swapcolor = !AI_swapcolor;
							}
						}
						else{
							// Adding 0 or 1 to a value from 0 to 2 wraps round the three lanes.
							iRand1 = (iRand1 + Random.Range(0,2)) % NUM_LANES;
							selectedLane = iRand1;
							SpawnMinibot ();
							AI_swapcolor = !AI_swapcolor;
							
						}
					}
					if(GS_REF.beat_timer > 0.4f){
						AI_acted_this_beat = false;
					}
				}
			} else {
				int iRand=Random.Range(0,3);
				if(GS_REF.beat_timer < 0.1f && !AI_acted_this_beat){
					AI_acted_this_beat = true;
						if(AI_swapcolor){
							if(GS_REF.difficulty == 0){ //for tutorial
								switch(selectedColor){
									case RED:
										if(iRand == 0)
											selectedColor = BLU;
										break;
									case BLU:
										if(iRand == 0)
											selectedColor = RED;
										break;
								}
								AI_swapcolor = !AI_swapcolor;
							} else {
								switch(iRand){
									case 0:
										selectedColor = RED;
										break;
									case 1:
										selectedColor = BLU;
										break;
									case 2:
										selectedColor = GRN;
										break;
								}
								AI_swapcolor = !AI_swapcolor;
							}
						}
						else{
							iRand = (iRand + Random.Range(0,2)) % NUM_LANES;
							selectedLane = iRand;
							SpawnMinibot ();
							AI_swapcolor = !AI_swapcolor;
							
						}
				}
				if(GS_REF.beat_timer > 0.4f){
					AI_acted_this_beat = false;
				}
			}
		}
	}
	void SpawnMinibot () {
		// && binds tighter than ||, so launches work anytime in the tutorial, or in a match after
		// 16.5 s while it is not over.
		if(GS_REF.gameTime > (8.0f+8.5f) && !GS_REF.gameover || GS_REF.tutorial){ //only play after warmup!
			GameObject newMinibot;
			if(DirIsRight){
				newMinibot = (GameObject)Instantiate(MinibotPrefab,spawners[selectedLane].transform.position,MinibotPrefab.transform.rotation);
			} else{
				newMinibot = (GameObject)Instantiate(MinibotPrefab2,spawners[selectedLane].transform.position,MinibotPrefab.transform.rotation);
			}
			
			// Set right after Instantiate, before the new catcher's Start and Update read them.
			MinibotScript MS_ref = (MinibotScript)newMinibot.GetComponent("MinibotScript");
			MS_ref.bottype = selectedColor;
			MS_ref.DirIsRight=DirIsRight;
			MS_ref.GS_REF=GS_REF;
			if(DirIsRight){
				// A launch within 0.1 s of a beat on either side makes a catcher shining, worth a
				// double heal; only the left side's catchers get it.
				if(GS_REF.beat_timer < 0.1f || GS_REF.beat_timer > 0.4f){
					MS_ref.shining = true;
				}
			}
		}
	}
}
