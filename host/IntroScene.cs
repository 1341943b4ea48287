// Scene 1's builder (intro).
using UnityEngine;

public static class IntroScene
{
	public static void Build()
	{
	}
}
