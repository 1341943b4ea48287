/*
 * Places the root and background layers for parallax from offset every frame, in edit mode as
 * well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WorldMapEditor : MonoBehaviour {
	public float offset;
	public GameObject WorldPoint;
	public GameObject[] BGSET;
	public Vector3 origin;
	public int depth = 4;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 pos = origin;
		pos.x -= offset;
		transform.position = pos;
		
		for(int x=0;x<depth-1;x++){
			// Deeper layers move less: with depth 4, layers 0, 1 and 2 move 0.8, 0.6 and 0.4 of
			// offset.
			var xPos = origin.x - offset*(1f-(x+1f)/(depth+1f));
			BGSET[x].transform.position = new Vector3(xPos, pos.y, pos.z);
		}
		WorldPoint.transform.position = pos;
	}
}
