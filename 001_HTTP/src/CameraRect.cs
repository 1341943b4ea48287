/*
 * Each frame, and in the editor too, turns the anchor's pixel position and size into viewport
 * fractions of the reference resolution: 640 by 360 becomes 0.5 by 0.5.
 */
using UnityEngine;
[ExecuteInEditMode]
public class CameraRect : MonoBehaviour {
	public RectTransform baseanchor;
	public Camera myCam;
	public Vector2 refResolution = new Vector2(1280,720);
	// Update is called once per frame
	void Update () {
		myCam.rect = new Rect(
			baseanchor.anchoredPosition.x/refResolution.x,
			baseanchor.anchoredPosition.y/refResolution.y,
			baseanchor.sizeDelta.x/refResolution.x,
			baseanchor.sizeDelta.y/refResolution.y
			);
	}
}
