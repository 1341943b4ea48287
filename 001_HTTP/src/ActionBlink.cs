/*
 * Loops for as long as the game runs: the object is solid for blinkOnTime, fades out over
 * blinkTime, then drops its collider for blinkOffTime, and fades back in with a sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionBlink : MonoBehaviour {

	Collider2D coll;

	public float blinkOnTime = 1.0f;
	public float blinkTime = 0.3f;
	public float blinkOffTime = 1.0f;

	public bool isOn = true;

	// Use this for initialization
	void Awake () {
		coll = GetComponent<Collider2D> ();
	}

	IEnumerator Start()
	{
		while (Application.isPlaying)
		{
			isOn = true;
			coll.enabled = true;
			yield return new WaitForSeconds (blinkOnTime);

			// The collider stays enabled during the fade-out and is only disabled once the fade
			// finishes.
			LeanTween.alpha (gameObject, 0f, blinkTime);

			yield return new WaitForSeconds (blinkTime);
			isOn = false;
			coll.enabled = false;
			yield return new WaitForSeconds (blinkOffTime);
			LeanTween.alpha (gameObject, 1f, blinkTime);
			SoundManager.Instance.PlaySFX ("32", 1f);
			yield return new WaitForSeconds (blinkTime);
		}
	}

	// Update is called once per frame
	void Update () {

	}
}
