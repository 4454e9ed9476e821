using System;
using System.Globalization;
using UnityEngine;

// Starts the game as the engine would, then plays it from commands on standard input:
// press, release, wait SECONDS, click NAME. After each, it prints what the player sees.
var scene = Scene.Build();
EngineLoop.Step();
Console.WriteLine(scene.View());
string line;
while ((line = Console.ReadLine()) != null)
{
	string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	if (words.Length == 0)
	{
		continue;
	}
	Console.WriteLine("> " + line.Trim());
	if (words[0] == "press" || words[0] == "release")
	{
		EngineLoop.SetMouseButton(words[0] == "press");
		EngineLoop.Step();
	}
	else if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
	{
		EngineLoop.Run(seconds);
	}
	else if (words[0] == "click" && words.Length == 2)
	{
		string refused = scene.Click(words[1]);
		if (refused != null)
		{
			Console.WriteLine(refused);
			continue;
		}
		EngineLoop.Step();
	}
	else
	{
		Console.WriteLine("commands: press, release, wait SECONDS, click NAME");
		continue;
	}
	Console.WriteLine(scene.View());
}
