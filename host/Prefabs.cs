// The prefab builders: one per name that Resources.Load asks for, as the prefab files hold them.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Register hands Resources one builder delegate per name and lets IngameScene.RegisterPrefabs add
/// the in-game ones. Each builder makes a new GameObject, adds the component that the name stands
/// for and fills its fields with child objects, curves or assets fetched through Resources.Load.
/// The SoundManager and sceneLoaderCanvas builders therefore need "sound", "table loading" and each
/// table row's Image asset to be loadable when the builder runs.
/// </summary>
public static class Prefabs
{
	public static void Register()
	{
		Resources.RegisterPrefab("SoundManager", SoundManagerPrefab);
		// LateUpdaterArg1 needs no fields set, so adding its component through the GameObject
		// constructor's type list is enough.
		Resources.RegisterPrefab("LateUpdaterArg1", () => new GameObject("LateUpdaterArg1", typeof(LateUpdaterArg1)));
		Resources.RegisterPrefab("CommonObtainDirector", CommonObtainDirectorPrefab);
		Resources.RegisterPrefab("sceneLoaderCanvas", SceneLoaderPrefab);
		IngameScene.RegisterPrefabs();
	}

	static GameObject SoundManagerPrefab()
	{
		var go = new GameObject("SoundManager");
		var sound = go.AddComponent<SoundManager>();
		sound.SoundDataAsset = Resources.Load<SoundData>("sound");
		// Each AudioSource sits on its own child panel under the manager, one per channel: BGM, FX
		// and FXLoop.
		sound.AudioSourceInst = MenuUI.Panel("BGM", go.transform).AddComponent<AudioSource>();
		sound.FXSourceInst = MenuUI.Panel("FX", go.transform).AddComponent<AudioSource>();
		sound.FXLoopSourceInst = MenuUI.Panel("FXLoop", go.transform).AddComponent<AudioSource>();
		return go;
	}

	static GameObject CommonObtainDirectorPrefab()
	{
		var go = new GameObject("CommonObtainDirector");
		var director = go.AddComponent<CommonObtainDirector>();
		// EaseInOut(0, 0, 1, 1) rises from 0 at time 0 to 1 at time 1. The alpha and scale curves
		// below run from 1 to 1, so they stay at 1 throughout.
		director.WingForceCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		director.DistCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		director.WeightCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		director.OptAlphaCurve = AnimationCurve.EaseInOut(0, 1, 1, 1);
		director.OptScaleCurve = AnimationCurve.EaseInOut(0, 1, 1, 1);
		return go;
	}

	static GameObject SceneLoaderPrefab()
	{
		var go = new GameObject("sceneLoaderCanvas", typeof(RectTransform), typeof(Canvas));
		var loader = go.AddComponent<SceneLoader>();
		loader.loadingTableOrig = Resources.Load<loading_table>("table loading");
		var rows = loader.loadingTableOrig.dataArray;
		// loadingIcons runs parallel to dataArray: icon i is the sprite named by rows[i].Image.
		loader.loadingIcons = new Sprite[rows.Length];
		for (int i = 0; i < rows.Length; i++) loader.loadingIcons[i] = Resources.Load<Sprite>(rows[i].Image);
		loader.iconImage = MenuUI.Panel("Icon", go.transform).AddComponent<Image>();
		loader.descText = MenuUI.Panel("Tip", go.transform).AddComponent<TextMeshProUGUI>();
		return go;
	}
}
