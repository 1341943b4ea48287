// Scene 0's builder: the splash with its logo Animator, as the scene file sets it.
using UnityEngine;

public static class SplashScene
{
	public static void Build()
	{
		var camera = new GameObject("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		var logo = new GameObject("Logo", typeof(Animator));
		var splash = new GameObject("UISplash").AddComponent<UISplash>();
		splash.Logo = logo.GetComponent<Animator>();
	}
}
