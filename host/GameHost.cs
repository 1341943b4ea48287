// The start: does the engine's part headless. Registers the scene and prefab builders, runs frames, and plays typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public static class GameHost
{
	/// <summary>
	/// Every message the commands print, including the show listing and the unknown-target notes,
	/// goes to this writer, so replacing it captures the whole transcript.
	/// </summary>
	public static TextWriter Output = Console.Out;

	public static void Boot()
	{
		Engine.Reset();
		string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		// An unset or empty GAME_DATA_DIR keeps the engine's own persistentDataPath; the directory
		// is created before scene 0 loads.
		if (!string.IsNullOrEmpty(dir)) Application.persistentDataPath = dir;
		Directory.CreateDirectory(Application.persistentDataPath);
		Engine.RegisterScene(0, "splash", SplashScene.Build);
		Engine.RegisterScene(1, "intro", IntroScene.Build);
		Engine.RegisterScene(2, "MainMenu", MainMenuScene.Build);
		Engine.RegisterScene(3, "ingame", IngameScene.Build);
		Prefabs.Register();
		Engine.LoadNow(0);
	}

	public static void Wait(float seconds)
	{
		// Rounds the duration to whole frames, at least one. At a step of 0.25 s, wait 1 runs 4
		// frames and wait 0 still runs 1. The loop stops early once quit is requested.
		int frames = Math.Max(1, (int)Math.Round(seconds / Time.frameStep));
		for (int i = 0; i < frames && !Application.quitRequested; i++) Frame();
	}

	public static void Frame()
	{
		Engine.Frame();
		HTTP.Request.Pump();
		// Input.EndFrame comes last, after the engine frame and the HTTP pump have run with this
		// frame's input.
		Input.EndFrame();
	}

	// Runs one typed command; returns false at quit.
	public static bool Execute(string line)
	{
		var parts = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines starting with # are skipped and keep the run going.
		if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
		string arg = parts.Length > 1 ? parts[1] : null;
		switch (parts[0])
		{
			case "quit": return false;
			case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
			case "call": Call(arg, parts.Skip(2).ToArray()); break;
			case "click": Click(string.Join(" ", parts.Skip(1))); break;
			case "key":
				// The key name is matched case-insensitively. The press spans two frames: down and
				// held in the first, then released with up in the second.
				var k = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
				Input.keysDown.Add(k); Input.keysHeld.Add(k); Frame();
				Input.keysHeld.Remove(k); Input.keysUp.Add(k); Frame();
				break;
			case "hold":
				// Without a duration the button is held for 0.1 s.
				float s = parts.Length > 2 ? float.Parse(parts[2], CultureInfo.InvariantCulture) : 0.1f;
				Input.buttonsDown.Add(arg); Input.buttonsHeld.Add(arg);
				Wait(s);
				Input.buttonsHeld.Remove(arg); Input.buttonsUp.Add(arg); Frame();
				break;
			case "show": Show(); break;
			case "background": Engine.ApplicationPause(true); Frame(); Engine.ApplicationPause(false); Frame(); break;
			default: Output.WriteLine("unknown command: " + parts[0]); break;
		}
		// A command can itself request quit, such as a called method that quits, so this is
		// checked after every command.
		return !Application.quitRequested;
	}

	static Type FindType(string name)
	{
		// Assemblies whose types fail to load are skipped. The first Component type with that
		// simple name wins, whatever its namespace.
		return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
			.FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
	}

	public static void Call(string target, string[] args)
	{
		int dot = target.LastIndexOf('.');
		var type = FindType(target.Substring(0, dot));
		string method = target.Substring(dot + 1);
		var comp = type == null ? null : UnityEngine.Object.FindObjectsOfType(type).OfType<Component>().FirstOrDefault();
		if (comp == null) { Output.WriteLine("no live " + target.Substring(0, dot)); return; }
		// Overloads are told apart only by parameter count; the first public instance method
		// matching the name and count is used.
		var m = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
		if (m == null) { Output.WriteLine("no method " + target); return; }
		var ps = m.GetParameters();
		var values = new object[args.Length];
		for (int i = 0; i < args.Length; i++)
		{
			var pt = ps[i].ParameterType;
			// Enum arguments are parsed by name, case-insensitively. Other arguments are converted
			// with the invariant culture, so "1.5" becomes 1.5 for a float parameter.
			values[i] = pt.IsEnum ? Enum.Parse(pt, args[i], true) : Convert.ChangeType(args[i], pt, CultureInfo.InvariantCulture);
		}
		try { m.Invoke(comp, values); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		Frame();
	}

	public static void Click(string name)
	{
		// When several active objects share the name, the last one in AllObjects order is clicked.
		var go = Engine.AllObjects().Where(g => g.name == name && g.activeInHierarchy).LastOrDefault();
		if (go == null) { Output.WriteLine("nothing active named " + name); return; }
		if (!EventSystem.Click(go)) Output.WriteLine(name + " takes no click");
		Frame();
	}

	public static void Show()
	{
		foreach (var go in Engine.AllObjects())
		{
			if (go.transform.parent != null) continue;
			ShowTree(go);
		}
	}

	static void ShowTree(GameObject go)
	{
		// An inactive object hides its whole subtree, since children are visited only from here.
		if (!go.activeInHierarchy) return;
		foreach (var c in go.GetComponents<Component>())
		{
			string text = c is Text t ? t.text : c is TMPro.TMP_Text tm ? tm.text
				: c is AudioSource a && a.isPlaying && a.clip != null ? "playing " + a.clip.name : null;
			// Newlines become " / " so each entry stays on one output line, prefixed by a slash
			// path such as Canvas/Pause/PauseText.
			if (!string.IsNullOrEmpty(text)) Output.WriteLine(Path(go) + ": " + text.Replace("\n", " / "));
		}
		foreach (Transform ch in go.transform) ShowTree(ch.gameObject);
	}

	static string Path(GameObject go) { return go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name; }
}
