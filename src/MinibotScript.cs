/*
 * Moves one launched catcher along its row at difficulty + 2, keeps its starting height and
 * rotation, and clamps x to ±6.1. A collision with an opposing catcher or heart sets hp to 0 and
 * reports heal, score or damage to the GizmoScript the spawner assigned. The next Update then
 * hides it, plays or stops its particles, and schedules its destruction. The colour chosen by
 * bottype is applied on the first Update.
 */
using UnityEngine;

public class MinibotScript : MonoBehaviour {
	
	const int HEART = 0;
	const int RED = 1;
	const int BLU = 2;
	const int GRN = 3;

	public bool DirIsRight;
	public int bottype;
	public int hp=2;
	
	private float proper_x;
	private float proper_y;
	private Quaternion proper_rotation;
	
	private bool colorhasbeenset;
	
	private MeshRenderer MR_REF;
	private BoxCollider BC_REF;
	private ParticleSystem PS_REF;
	public GizmoScript GS_REF;
	private bool gone;

	public bool shining;
	
	// Use this for initialization
	void Start () {
		PS_REF = (ParticleSystem)GetComponent("ParticleSystem");
		MR_REF = (MeshRenderer)GetComponent("MeshRenderer");
		BC_REF = (BoxCollider)GetComponent("BoxCollider");
		
		proper_y = transform.position.y;
		proper_rotation = transform.rotation;
	}
	
	// Update is called once per frame
	void Update () {
		
		// gone makes the hide-and-destroy step run once.
		if(!gone){
			float speed = GS_REF.difficulty +2;
			if(DirIsRight){
				rigidbody.velocity = new Vector3(speed,0,0);
			} else {
				rigidbody.velocity = new Vector3(-speed,0,0);
			}
			
			//prevent going off screen
			proper_x = transform.position.x;
			if(proper_x > 6.1f){
				proper_x = 6.1f;
			}
			if(proper_x < -6.1f){
				proper_x = -6.1f;
			}
			transform.position = new Vector3(proper_x, proper_y, 0);
			transform.rotation = proper_rotation;
			
			if(DirIsRight){
				if(shining && PS_REF.isPlaying == false){
					PS_REF.Play();
				}
			}
			
			
			if(hp <= 0){
				MR_REF.renderer.enabled = false;
				BC_REF.enabled = false;
				if(DirIsRight){
					PS_REF.Stop();
					Destroy(gameObject,0.5f);
				}
				else{ //cleanup
					PS_REF.Play();
					Destroy(gameObject,2.0f);
				}
				gone = true;
			}
			
			// Particles take the catcher's colour; HEART or unknown types keep the material's
			// colour.
			if(!colorhasbeenset){
				switch(bottype){
					case RED:
						MR_REF.material.SetColor("_Color", new Color(215f/256f,51f/256f,215f/256f));
						break;
					case BLU:
						MR_REF.material.SetColor("_Color", new Color(51f/256f,215f/256f,215f/256f));
						break;
					case GRN:
						MR_REF.material.SetColor("_Color", new Color(215f/256f,215f/256f,51f/256f));
						break;
				}
				PS_REF.startColor = MR_REF.material.color;
				colorhasbeenset = true;
			} 
		}
	}
	
	private void OnCollisionStay(Collision col)
	{
		if(hp <= 0){ //already hit; physics may step again before Update hides it
			return;
		}
		if(col.gameObject.name == "Minibot(Clone)" || col.gameObject.name == "Minibot2(Clone)"){
			MinibotScript MS_ref=(MinibotScript)col.gameObject.GetComponent("MinibotScript");
			if(MS_ref.DirIsRight != DirIsRight){
				// Only a left-side catch of the same colour heals and builds combo; a colour
				// mismatch seen by either catcher resets the combo with 100 points.
				if(bottype == MS_ref.bottype){
					if(DirIsRight){
						GS_REF.Heal(shining);
						GS_REF.Score(100, true);
					}
				} else {
					GS_REF.Score(100, false);
				}
				hp = 0;
			}
		} else if(col.gameObject.name == "P1Heart" || col.gameObject.name == "P2Heart"){
			HeartScript HS_ref=(HeartScript)col.gameObject.GetComponent("HeartScript");
			if(DirIsRight != HS_ref.DirIsRight){
				hp = 0;
				GS_REF.Damage();
				GS_REF.Score(0,false);
			}
		}
	}
}
