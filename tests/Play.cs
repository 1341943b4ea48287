using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Starts the program as the host does, on a fresh data folder.
public static class Play
{
	public static void Start()
	{
		var dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		ResetStatics();
		// A new process also starts the engine's Random at its first seed, so no test's draws hang on the tests before it.
		UnityEngine.Random.InitState(0);
		APIManager.APIURI = Server.Uri;
		GameHost.Output = TextWriter.Null;
		GameHost.Boot();
	}

	// A new process starts with the game's statics as their initializers set them: each test does too.
	static Dictionary<FieldInfo, object> initial;
	static void ResetStatics()
	{
		var fields = typeof(GameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where(f => !f.IsLiteral && !f.IsInitOnly);
		if (initial == null) initial = fields.ToDictionary(f => f, f => Copy(f.GetValue(null)));
		else foreach (var kv in initial) kv.Key.SetValue(null, Copy(kv.Value));
	}

	// A collection is copied through its constructor that takes another (List, Queue, HashSet, Dictionary, Hashtable, ...).
	static object Copy(object v)
	{
		if (v == null || v is Array || v is string) return v;
		var ns = v.GetType().Namespace;
		return ns == "System.Collections.Generic" || ns == "System.Collections" ? Activator.CreateInstance(v.GetType(), v) : v;
	}

	// Runs frames until the main menu takes input (UIMainControl says it is ready).
	public static bool MainMenuReady(float seconds = 10f)
	{
		return Until(() => UIMainControl.instance != null && UIMainControl.instance.isReadyMainMenuControl, seconds);
	}

	// What the host's `show` prints: the screen.
	public static string Shown()
	{
		var o = new StringWriter();
		GameHost.Output = o;
		GameHost.Show();
		GameHost.Output = TextWriter.Null;
		return o.ToString();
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
