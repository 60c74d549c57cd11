using UnityEngine;

/// <summary>
/// Holds a player's core; bottype marks it as the heart, not a coloured catcher.
/// </summary>
public class HeartScript : MonoBehaviour {
	
	const int HEART = 0;
	const int RED = 1;
	const int BLU = 2;
	const int GRN = 3;
	
	// Variables
	public int heart_health;
	public int bottype;
	public bool DirIsRight;
	
	// Use this for initialization
	void Start () {
		bottype = HEART;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
