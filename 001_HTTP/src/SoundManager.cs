/*
 * Lazily created singleton that plays music, one-shot effects and one looping effect from clips
 * looked up by string ID. The clip table is built in Awake from a SoundData asset of index-paired
 * key and clip arrays. PlaySFX drops a repeat of the same ID within 0.1 seconds of unscaled time:
 * each accepted ID is held in a set, and an enumerator advanced once per Update releases it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class SoundData : ScriptableObject
{
    public string[] ClipKeys;
	public AudioClip[] ClipValues;	
}

public class SoundManager : MonoBehaviour
{
    const float kHoldingPeriod = 0.1f;

	static SoundManager instance;

	public SoundData SoundDataAsset;
	public AudioSource AudioSourceInst;
	public AudioSource FXSourceInst;	
    public AudioSource FXLoopSourceInst;
    
	Dictionary<string, AudioClip> soundDataDict;
    HashSet<string> holdingAudioID = new HashSet<string>(); 
    List<System.Collections.IEnumerator> holdingAudioDuplicates = new List<System.Collections.IEnumerator>();
    List<System.Collections.IEnumerator> lazyRemoveUpdateHoldingAudioDuplicates = new List<System.Collections.IEnumerator>();

    public static SoundManager Instance
	{
		get 
		{
			// First access loads the SoundManager prefab from Resources and instantiates it; its
			// Awake then builds the clip table.
			if( null == instance )
			{
				_init();
			}
			return instance;
		}
	}

	public static bool isNull
	{
		get { return instance == null; }
	}

	static void _init()
	{
		instance = ((GameObject)GameObject.Instantiate( Resources.Load( "SoundManager" , typeof( GameObject ) ) )).GetComponent<SoundManager>();
		instance.gameObject.name = instance.GetType().Name;
	}
	
	void Awake()
	{
		DontDestroyOnLoad( gameObject );
		initSoundDataDict();
        // The loop source has no clip until PlaySFXLoop sets one.
        FXLoopSourceInst.loop = true;
        FXLoopSourceInst.clip = null;
	}
    
    void Update()
    {
        updateHoldingAudioDuplicates();
    }

	void initSoundDataDict()
	{
		// Keys and clips are paired by index; ClipValues must be at least as long as ClipKeys and
		// keys must be unique, or building the dictionary throws.
		soundDataDict = Enumerable.Range(0, SoundDataAsset.ClipKeys.Length).ToDictionary(i => SoundDataAsset.ClipKeys[i], i => SoundDataAsset.ClipValues[i]);
	}
	
	public void Init()
	{
	}

	public static IEnumerator InitAsync()
	{
		// Asynchronous form of _init for use as a coroutine; it does nothing when the instance
		// already exists.
		if( instance == null )
		{
			ResourceRequest request = Resources.LoadAsync("SoundManager", typeof(GameObject));
			yield return request;

			instance = GameObject.Instantiate( request.asset as GameObject).GetComponent<SoundManager>();
			instance.gameObject.name = instance.GetType().Name;
			yield return 0;
		}
	}

	public void PlayBGM( string ID)
	{
        // Volume returns to full on every call, even with music off.
        AudioSourceInst.volume = 1f;
        if (PlayerData.instance.isMusicSoundON) {
            // With music off nothing plays; an unknown ID throws KeyNotFoundException here, as
            // nothing catches it.
            AudioSourceInst.clip = soundDataDict[ID];
            if (false == AudioSourceInst.isPlaying) {
                AudioSourceInst.Play();
            }
        }
    }
	
	public void StopBGM()
	{
		AudioSourceInst.Stop();
	}
    
    public void SetBGMVolume(float volume)
    {
        AudioSourceInst.volume = volume;
    }

    public void PlaySFX(string ID, float volume = 1f)
    {
        if (PlayerData.instance.isEffectSoundON)
        {
            // Unknown IDs throw on lookup and the catch swallows it; the ID is still held for 0.1
            // s because checkAudioDuplicate ran first.
            try {
                if (checkAudioDuplicate(ID)) {
                    AudioClip clip = soundDataDict[ID];
                    // A null clip in the asset is skipped silently.
                    if (clip) {
                        FXSourceInst.PlayOneShot(clip, volume);
                    }
                }
            } catch (Exception) {
    
            }
        }
    }

    public void PlaySFXLoop(string ID, float volume = 1f)
    {
        if(PlayerData.instance.isEffectSoundON)
        {
            try {
                // Only one loop plays at a time: the old one stops first, so an unknown ID leaves
                // no loop playing.
                StopSFXLoop();
                FXLoopSourceInst.clip = soundDataDict[ID];
                FXLoopSourceInst.volume = volume;
                FXLoopSourceInst.Play();
            } catch (Exception) {
                
            }
        }
    }

    public void StopSFXLoop()
    {
        FXLoopSourceInst.Stop();
    }
    
    /// <summary>
    /// The first time an ID is seen it is held and true is returned; while it is held, false tells
    /// the caller to skip playing. E.g. two PlaySFX calls with the same ID in one frame play once.
    /// </summary>
    private bool checkAudioDuplicate(string ID) {
        if (holdingAudioID.Contains(ID)) {
            return false;
        } else {
            holdingAudioID.Add(ID);
            holdingAudioDuplicates.Add(crtHoldingAudioDuplicate(ID));
            return true;
        }
    }
    
    /// <summary>
    /// The body first runs on the first MoveNext, so time starts at minus that frame's delta and
    /// the first step brings it back to 0. At 0.03 s per frame, time reaches 0.12 on the fifth step
    /// and the ID is released. Unscaled time keeps holds running while timeScale is 0.
    /// </summary>
    private IEnumerator crtHoldingAudioDuplicate(string ID) {
        float time = -Time.unscaledDeltaTime;
        while (kHoldingPeriod > (time += Time.unscaledDeltaTime)) {
            yield return 0;
        }
        holdingAudioID.Remove(ID);
        yield break;
    }
    
    /// <summary>
    /// Advances every hold one step per frame; finished or null ones are collected first and
    /// removed after the loop, since removing while indexing would skip entries.
    /// </summary>
    private void updateHoldingAudioDuplicates() {
        lazyRemoveUpdateHoldingAudioDuplicates.Clear();
        for (int i = 0, loopCount = holdingAudioDuplicates.Count; loopCount > i; ++i) {
            if (null == holdingAudioDuplicates[i] || false == holdingAudioDuplicates[i].MoveNext()) {
                lazyRemoveUpdateHoldingAudioDuplicates.Add(holdingAudioDuplicates[i]);
            }
        }
        for (int i = 0, loopCount = lazyRemoveUpdateHoldingAudioDuplicates.Count; loopCount > i; ++i) {
            holdingAudioDuplicates.Remove(lazyRemoveUpdateHoldingAudioDuplicates[i]);
        }
    }
}
