using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

/// <summary>
/// Starts the game headless: sets the engine up, builds the farm scene and runs frames at a fixed
/// step until the player quits. Lines from standard input go to the game's console; lines starting
/// with ':' are what a device gives (see Usage).
/// </summary>
public static class Program
{
	const string Usage = "Usage: Host [--data DIR] [--step SECONDS]\n" +
		"stdin: a console line, or :tap PATH | :hold PATH | :drag FROM TO[@X,Z] | :type PATH TEXT | :press PATH [X] | :move X [SECONDS] | :release | :read PATH | :wait SECONDS | :look PATH | :panel | :quit";

	public static int Main(string[] args)
	{
		string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".farm-host");
		float step = 1f / 30f;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
			else if (args[i] == "--step" && i + 1 < args.Length) step = float.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture);
			else { Console.Error.WriteLine(Usage); return args[i] == "--help" || args[i] == "-h" ? 0 : 2; }
		}

		HostScene.Setup(data, step);
		HostScene.Build();
		if (!HostScene.RunUntilLoaded(HostScene.MaxLoadFrames))
		{
			// A load the game stops on a panel of its own (the farm-state error panel) waits for the player.
			if (!HostScene.PrintStall()) return 1;
		}
		else if (!HostScene.RunUntilIntroEnds(HostScene.MaxIntroSeconds))
			HostScene.Print("the intro has not ended");

		BlockingCollection<string> lines = new BlockingCollection<string>();
		Thread reader = new Thread(() => {
			string line;
			while ((line = Console.In.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true, Name = "stdin" };
		reader.Start();

		// Frames keep running while waiting for input; a line is handled between two frames.
		while (!HostScene.QuitRequested)
		{
			string line;
			if (lines.TryTake(out line))
			{
				HostScene.Handle(line);
				continue;
			}
			if (lines.IsCompleted) break;
			HostScene.Frame();
			Thread.Sleep((int)(step * 1000));
		}
		HostScene.Quit();
		return 0;
	}
}
