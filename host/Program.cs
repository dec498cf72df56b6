// The host example: it plays the engine's part for the game's scripts. It builds the scene, runs Awake,
// Start and the frames, and hands the player's input, one command a line, to the scripts.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Scene scene = Scene.Build();
string line;
while (Engine.running && (line = Console.ReadLine()) != null)
{
	string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	try
	{
		switch (word.Length > 0 ? word[0] : "")
		{
			case "press":
				// A button's OnClick: GameManager's public method of that name, with its int argument.
				MethodInfo method = typeof(GameManager).GetMethod(word[1]) ?? throw new ArgumentException("no button " + word[1]);
				method.Invoke(scene.gm, word.Length > 2 ? new object[] { int.Parse(word[2]) } : null);
				break;
			case "click": scene.Click(int.Parse(word[1]), int.Parse(word[2])); break;
			case "touch":
				TouchPhase phase = Enum.Parse<TouchPhase>(word[1], true);
				scene.Touch(phase, float.Parse(word[2]), float.Parse(word[3]));
				break;
			case "wait": scene.Wait(float.Parse(word[1])); break;
			case "show": Console.Write(scene.Show()); break;
			case "": break;
			default: Console.WriteLine("commands: press METHOD [N], click X Y, touch began|moved|ended SX SY, wait S, show"); break;
		}
	}
	catch (Exception e)
	{
		Console.WriteLine("Exception: " + (e.InnerException ?? e).Message);
	}
}
