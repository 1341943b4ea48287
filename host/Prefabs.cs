// The prefab builders: one per name that Resources.Load asks for.
using UnityEngine;

public static class Prefabs
{
	public static void Register()
	{
		IngameScene.RegisterPrefabs();
	}
}
