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
		APIManager.APIURI = Server.Uri;
		GameHost.Output = TextWriter.Null;
		GameHost.Boot();
	}

	// Runs frames until the condition holds, at most the given simulated seconds (network answers take real time).
	public static bool Until(Func<bool> done, float seconds = 10f)
	{
		var end = DateTime.UtcNow.AddSeconds(seconds);
		while (!done() && DateTime.UtcNow < end)
		{
			GameHost.Frame();
			System.Threading.Thread.Sleep(1);
		}
		return done();
	}
}
