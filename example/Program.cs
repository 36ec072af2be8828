// The start: plays the game in a console, a command a line on standard input, printing the screen after each.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		string data = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "scene.json");
		Game.Register(File.ReadAllText(data));
		Engine.Load(0);
		Engine.Frame();
		Console.Write(Engine.Screen());
		for (string line; Engine.running && (line = Console.ReadLine()) != null;)
		{
			if (!Game.Do(line))
				Console.WriteLine("commands: click (or an empty line), 1 to 4, level N, wait N, esc");
			Console.WriteLine("---- " + Engine.time.ToString("0.00") + " s ----");
			Console.Write(Engine.Screen());
		}
	}
}
