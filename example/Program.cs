// The start: builds the scene, runs its frames and takes typed commands, one a line, printing the
// screen after each (see README).
using System;
using System.Reflection;
using UnityEngine;

Scene.Build();
Engine.Frame();
Console.Write(Scene.Screen());
string line;
while ((line = Console.ReadLine()) != null) {
	if (line.Trim() == string.Empty) {
		continue;
	}
	Console.WriteLine("> " + line);
	try {
		string said = Scene.Run(line);
		if (said != null) {
			Console.WriteLine(said);
		}
		Engine.Frame();
	} catch (Exception e) {
		Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException.Message : e.Message));
	}
	Console.Write(Scene.Screen());
}
