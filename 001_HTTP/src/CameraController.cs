/*
 * Keeps an orthographic camera on the player each frame, easing toward it and then holding the
 * view inside a box sized from the level's tile map, while sliding two background transforms for
 * parallax. Start finds the player through GameManager and caches its components. SetLevelBound
 * reads the transform cached in Start, so Start must run first; it then places the camera at the
 * spawn point and builds both boxes. LateUpdate and SetLevelBound both end with CheckBound, which
 * writes the final position, and then CheckBG, which places the backgrounds from that position.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
	public Rigidbody2D targetRigid;
	public Transform target;
	public Transform thisTransform;
	/// <summary>
	/// moveMaxBound is the level area in world units; moveMinBound is a 3 by 3.2 box around zero,
	/// used as an offset from the camera to tell when the player has left the middle of the view.
	/// </summary>
	public Bounds moveMinBound,moveMaxBound;
	public Camera mainCam;
	public Transform BG1,BG2;

	CharControl player;
	public bool isWorking=true;
	
	Vector3 newPos;
	Vector2 velocity=Vector2.zero;

	Vector3 closePos;

	Vector2 lastvelocity;
	
	public float veldiv=0.1f;
	float lastDirection,lastHeight,lastHeightVelocity,lastWidthVelocity;
	
	float jumpMin,jumpMax;
	float lastPosY,lastVel;
	void Start () {
		target = GameManager.instance.player.transform;
		thisTransform = transform;

		targetRigid = target.GetComponent<Rigidbody2D>();
		player = target.GetComponent<CharControl>();
		mainCam = GetComponent<Camera>();
	}
	
	public void SetLevelBound(TileMapData levelData){
		if(GameManager.instance.isMultiPlayGame){
			thisTransform.position = levelData.mpSpawnPoint[UIMultiplay.currentMyID];
		}else{
			thisTransform.position = levelData.spawnPoint;
		}
		// Tile counts times tile width in pixels, at 100 pixels per unit: 60 tiles of 32 pixels
		// give 19.2 units.
		Vector2 lvlSize = new Vector2(levelData.width * levelData.tilewidth * 0.01f,levelData.height * levelData.tilewidth * 0.01f);
		// Centres the box so the level's left edge sits at x = -6 and its top edge at y = 3.6; the
		// 1.1 scale below then widens it by a tenth about that centre.
		moveMaxBound = new Bounds(new Vector3(-6.0f + lvlSize.x*0.5f,3.6f - lvlSize.y*0.5f,0),lvlSize);		
		moveMaxBound.extents *= 1.1f;
		
		jumpMax = jumpMin = thisTransform.position.y;
		
		moveMinBound.center = Vector2.zero;
		moveMinBound.size = new Vector2(3,3.2f);

		// Putting the player on the camera's spawn point means the first LateUpdate starts with no
		// gap to close.
		target.position = thisTransform.position;
		CheckBound(new Vector3(thisTransform.position.x, thisTransform.position.y, -10));
		CheckBG();
	}

	public void OnDrawGizmos(){
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(transform.position,new Vector3(moveMinBound.extents.x*2,moveMinBound.extents.y*2,0));


		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(moveMaxBound.center,new Vector3(moveMaxBound.extents.x*2,moveMaxBound.extents.y*2,0));
	}


	void LateUpdate () {
		if(!isWorking) return;
		newPos = target.position;
		newPos.z = -10;
		float smoothTime = 0.9f;
		// With moveMinBound spanning -1.6 to 1.6 vertically, a player more than 1.6 units below or
		// above the camera adds 100 units per second to the SmoothDamp velocity, so the camera
		// catches up faster than the 0.9-second damping alone.
		if(thisTransform.position.y + moveMinBound.min.y > newPos.y) {
			smoothTime = 0.1f;
			lastHeightVelocity -= 100 * Time.deltaTime;
		}else if(thisTransform.position.y + moveMinBound.max.y < newPos.y) {
			lastHeightVelocity += 100 * Time.deltaTime;
		}
		newPos.y = Mathf.SmoothDamp(thisTransform.position.y, target.position.y, ref lastHeightVelocity, 0.9f);
		// Damping of 0.1 seconds keeps x close to the player while y trails more slowly.
		newPos.x = Mathf.SmoothDamp(thisTransform.position.x, target.position.x, ref lastWidthVelocity, 0.1f);
		CheckBound(newPos);
		CheckBG();
	}

	void _LateUpdate () {
		if(!player.gameObject.activeInHierarchy) return;
		if(player.h != 0) lastDirection = player.h;
		
		velocity.x = target.position.x + lastDirection * moveMinBound.extents.x;
		velocity.y = thisTransform.position.y;
		
		velocity.x = Mathf.Clamp(velocity.x, target.position.x + moveMinBound.min.x, target.position.x + moveMinBound.max.x);
		velocity.y = thisTransform.position.y;
		newPos = Vector2.Lerp(thisTransform.position, velocity , Time.deltaTime * 2.0f);
		newPos.z = -10;
		
		float jump = target.position.y - player.lastPos.y;
		Vector2 newVelocity = (Vector2)target.position - lastvelocity;
		if(newVelocity.y == 0) {
			newVelocity.y = lastVel;
		}
		
		lastvelocity = target.position;
		lastVel = newVelocity.y;
		float dt = 1;
		float jumpPos = 0;
		if(target.position.y < player.lastPos.y) {

			dt = Mathf.Clamp(Mathf.Abs(jump), 0, 3.5f) / 3.5f - 0.3f;
			jumpPos = target.position.y + moveMinBound.extents.y * -1;
		}else {
			if(lastPosY == player.lastPos.y) {
				dt = 0.3f;
				jumpPos = lastPosY;
			}else {
				dt = Mathf.Clamp(Mathf.Abs(jump), 0, 4) / 4;
				jumpPos = target.position.y + moveMinBound.extents.y ;
			}
		}
		dt *= dt * dt;
		newPos.y = Mathf.Lerp(newPos.y, jumpPos, dt);
		
		Vector3 newTargetPos = new Vector3(thisTransform.position.x, jumpPos, 0);

		lastPosY = player.lastPos.y;
		

		CheckBound(newPos);
		CheckBG();
	}
	/// <summary>
	/// BG1 follows 0.3 of the camera position and BG2 0.1, both mirrored in x, so BG2 shifts less;
	/// y counts from the level's bottom edge: camera y 2 and min.y -10 give BG1 y = -12*0.3+1.7 =
	/// -1.9.
	/// </summary>
	void CheckBG(){
		Vector3 newBGpos = thisTransform.position * 0.3f;
		newBGpos.x = -newBGpos.x;
		newBGpos.y = (moveMaxBound.min.y - thisTransform.position.y) * 0.3f + 1.7f;
		newBGpos.z = BG1.transform.localPosition.z;
		BG1.transform.localPosition = newBGpos;
		
		newBGpos = thisTransform.position * 0.1f;
		newBGpos.x = -newBGpos.x;
		newBGpos.y = (moveMaxBound.min.y - thisTransform.position.y) * 0.1f + 1.7f;
		newBGpos.z = BG2.transform.localPosition.z;
		BG2.transform.localPosition = newBGpos;
	}

	void CheckBound(Vector3 newPos){
		
		// Half-height and half-width of the orthographic view in world units.
		float cameraHeight = mainCam.orthographicSize;
		float cameraWidth = mainCam.orthographicSize * mainCam.aspect;
		// If the view's half-width is smaller than the box's, a view edge that crosses the box is
		// pulled back: half-width 6.4 and max.x 20 turn x 15 into 13.6; otherwise x is set to 0.
		// The y axis follows the same rule.
		if(  cameraWidth < moveMaxBound.extents.x ){
			if(newPos.x + cameraWidth > moveMaxBound.max.x){
				newPos.x = moveMaxBound.max.x - cameraWidth;
			}else if(newPos.x - cameraWidth < moveMaxBound.min.x){
				newPos.x = moveMaxBound.min.x + cameraWidth;
			}
		}else{
			newPos.x = 0;
		}
		if(cameraHeight < moveMaxBound.extents.y ){	
			if(newPos.y + cameraHeight > moveMaxBound.max.y){
				newPos.y = moveMaxBound.max.y - cameraHeight;
			}else if(newPos.y - cameraHeight  < moveMaxBound.min.y){
				newPos.y = moveMaxBound.min.y + cameraHeight;
			}
		}else{
			newPos.y = 0;
		}
	
		// Only an axis that the view fits in is clamped: on a larger view min would exceed max and
		// undo the centring.
		if(cameraWidth < moveMaxBound.extents.x)
			newPos.x = Mathf.Clamp(newPos.x, moveMaxBound.min.x + cameraWidth, moveMaxBound.max.x - cameraWidth);
		if(cameraHeight < moveMaxBound.extents.y)
			newPos.y = Mathf.Clamp(newPos.y, moveMaxBound.min.y + cameraHeight, moveMaxBound.max.y - cameraHeight);

		thisTransform.position = newPos;
		
	}


}
