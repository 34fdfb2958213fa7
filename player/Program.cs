// Starts the game as the engine would and plays it from typed commands:
//   click NAME | drag NAME DX DY | key KEYCODE | wait SECONDS | quit
// After each command it prints the texts drawn in the last frame and the buttons that can be clicked.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Debug.quiet = Environment.GetEnvironmentVariable("TOHOPOLY_LOG") == null;
		Host host = new Host(args.Length > 0 ? args[0] : Host.DefaultAssets());
		host.Frame();
		string line;
		while (!host.Ended && (line = Console.ReadLine()) != null)
		{
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			try
			{
				switch (w[0])
				{
				case "click": host.Click(w[1]); break;
				case "drag": host.Drag(w[1], Num(w[2]), Num(w[3])); break;
				case "key": host.Key(w[1]); break;
				case "wait": host.Wait(Num(w[1])); break;
				case "quit": return 0;
				default: Console.WriteLine("? commands: click NAME, drag NAME DX DY, key KEYCODE, wait SECONDS, quit"); continue;
				}
			}
			catch (ArgumentException e) { Console.WriteLine("? " + e.Message); continue; }
			catch (IndexOutOfRangeException) { Console.WriteLine("? missing argument"); continue; }
			Console.WriteLine("> " + line.Trim());
			foreach (string t in host.Texts()) Console.WriteLine("  text: " + t);
			Console.WriteLine("  buttons: " + string.Join(" ", host.Buttons()));
		}
		if (host.Ended) Console.WriteLine("game ended");
		return 0;
	}

	private static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
