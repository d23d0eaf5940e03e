// The start standing in for the engine's scene loading and player loop: reads commands, one a line.
using System;
using UnityEngine;

public static class Program {
	public static int Main(string[] args) {
		Host.Start(args.Length > 0 ? args[0] : null);
		string line;
		while (!Driver.QuitRequested && (line = Console.ReadLine()) != null) {
			if (!Host.Execute(line)) {
				break;
			}
		}
		return 0;
	}
}
