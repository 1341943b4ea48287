/*
 * Fills a box around the camera with randomly picked background prefabs that drift sideways at
 * their own speeds and wrap from the left edge back to the right. Start reads the camera's view
 * size and calls Setup, which can be called again to rebuild everything under a new container.
 * Update moves the objects, and LateUpdate turns the change in the world map's offset into the
 * shared speed multiplier.
 */
using UnityEngine;

public class CameraWorldBGManager : MonoBehaviour {
	public class BGObject{
		public Transform transform;
		public float speed;
		public float depth;
	}
	BGObject[] bgObjects;
	public GameObject[] prefabs;
	public int bgCount;
	float limitX,limitY;
	Bounds moveMaxBound;
	GameObject container;
	public Camera targetCam;
	public WorldMapDataSerialize worldmap;
	public float lastOffset;
	public float globalSpeed=1;
	Vector3 vecLeft=Vector3.left;
	// Use this for initialization
	void Start () {
		limitX = targetCam.orthographicSize * targetCam.aspect;
		limitY = targetCam.orthographicSize;
		Setup();
	}

	public void Setup () {
		lastOffset = WorldMapController.instance.worldmap.offset;
		// Sizes are cut to whole units before scaling: half-width 8.88 gives 32 and half-height 5
		// gives 10, so 320 objects are spawned.
		int bgWidth = (int)(targetCam.orthographicSize * targetCam.aspect)*4;
		int bgHeight = (int)(targetCam.orthographicSize)*2;
		if(container){
			Destroy(container);
		}
		bgCount = bgWidth*bgHeight;
		container = new GameObject("container");
		container.transform.parent = transform;
		moveMaxBound.size = new Vector3(bgWidth,bgHeight,0);
		moveMaxBound.center = targetCam.transform.position;

		bgObjects = new BGObject[bgCount];
		for(int i = 0 ; i < bgCount; ++i){
			bgObjects[i] = new BGObject();

			int selObject = Random.Range(0, prefabs.Length);
			

			GameObject clone = Instantiate(prefabs[selObject]);
			bgObjects[i].depth = Random.Range(1f,2f);
			// Dividing by depth makes objects with larger depth, which are also placed at larger
			// z, drift more slowly.
			bgObjects[i].speed = Random.Range(0.1f,1f)/bgObjects[i].depth;
			bgObjects[i].transform = clone.transform;
			clone.transform.parent = container.transform;
			bgObjects[i].transform.position = new Vector3(
				Random.Range(moveMaxBound.min.x - 3, moveMaxBound.max.x+3),
				Random.Range(moveMaxBound.min.y,moveMaxBound.max.y),
				11 + bgObjects[i].depth
				);
		}
	}

	// Update is called once per frame
	void Update () {
		if(bgObjects == null) return;
		for(int i = 0 ; i < bgCount; ++i){
			bgObjects[i].transform.position += vecLeft * (bgObjects[i].speed * globalSpeed)* Time.deltaTime;
			if(bgObjects[i].transform.position.x < moveMaxBound.min.x - 3){
				Vector3 newPos = bgObjects[i].transform.position;
				newPos.x = moveMaxBound.max.x + 3;
				bgObjects[i].transform.position = newPos;
			}
		}
	}

	void LateUpdate(){
		int dir = (WorldMapController.instance.worldmap.offset > lastOffset)?-1:1;
		// Equals (2 - (offset+1)/(lastOffset+1)) times the direction: no change gives 1, and
		// offset rising from 1 to 1.5 gives 0.75 with direction -1, so -0.75, reversing the drift.
		globalSpeed = (1-((WorldMapController.instance.worldmap.offset+1 )/ (lastOffset+1))+1)*dir;
		lastOffset = WorldMapController.instance.worldmap.offset;
	}
}
