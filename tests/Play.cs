using System;
using System.IO;
using UnityEngine;

// Starts the program as the host does, on a fresh data folder.
public static class Play
{
	public static void Start()
	{
		var dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		GameHost.Output = TextWriter.Null;
		GameHost.Boot();
	}
}
