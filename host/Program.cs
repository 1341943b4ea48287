// The start: `dotnet run --project host`, then one typed command a line (see README.md).
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		GameHost.Boot();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!GameHost.Execute(line)) break;
		}
		UnityEngine.Engine.ApplicationQuit();
		return 0;
	}
}
