using System;
using System.IO;
using UnityEngine;

// The engine's part for the first scene: Loading on a GameObject, frames until a level is asked for.
static class Program
{
	static int Main(string[] args)
	{
		if (args.Length > 0)
			Host.persistentDataPath = Path.GetFullPath(args[0]);
		new GameObject("Loading").AddComponent<Loading>();
		if (!Host.RunUntil(() => Host.lastLevelRequested != null, 10000)) {
			Console.Error.WriteLine("no level was asked for");
			return 1;
		}
		Console.WriteLine(Host.lastLevelRequested);
		if (ShopUI.hintBuy)
			Console.WriteLine("ShopUI.hintBuy");
		Host.Quit();
		return 0;
	}
}
