using UnityEngine;

public class WorldMapTest : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// This test scene goes straight to the main menu on start.
		Application.LoadLevel("mainmenu");
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
