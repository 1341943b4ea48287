/*
 * Shows the first Everyplay recording thumbnail in a RawImage once the pool has one. Check
 * restarts a coroutine that polls every frame, and when Everyplay is enabled and a thumbnail
 * exists it assigns the texture, reveals the container and ends. ShowReplay plays the last
 * recording.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class EveryPlayThumbnail : MonoBehaviour {

	public RawImage rawImage;
	public EveryplayThumbnailPool pool;

	public GameObject container;

	public void Reset(){
		container.SetActive (false);
	}

    public void Check() { 
	// Stopping by name first keeps repeated calls from running several polling loops at once.
	base.StopCoroutine("CheckThumb");	
	base.StartCoroutine("CheckThumb");	

    }
    public void Awake() {
    }
    void OnDestroy() {
	    base.StopCoroutine("CheckThumb");	
    }

    private IEnumerator CheckThumb() {
        if (!PlayerData.isEveryPlay) {
            pool.enabled = false;
        }

        while (Application.isPlaying) {
            if (PlayerData.isEveryPlay && pool.availableThumbnailCount > 0) {
                rawImage.texture = pool.thumbnailTextures[0];
                container.SetActive(true);
                yield break;

            } else {
                yield return 0; // Gets the next Frame
            }
        }
       
    
    }

    public void ShowReplay() {
        Everyplay.PlayLastRecording();
    } 
}
