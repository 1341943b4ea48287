// Scene 2's builder (MainMenu).
using UnityEngine;

public static class MainMenuScene
{
	public static void Build()
	{
	}
}
