/*
 * Runs one game session in real time while a background thread queues lines from standard input
 * and marks the queue complete when input ends. Each frame steps the session, prints and clears
 * the queued sounds, prints the screen only when it has changed and nothing animates, and takes at
 * most one command while the session is not busy. The loop stops at the Menu level, or once input
 * is spent and the session is idle.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

/// <summary>
/// Starts the game screen and runs it in real time, reading one command a line from standard input.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Session session = new Session(args);
		BlockingCollection<string> commands = new BlockingCollection<string>();
		Thread reader = new Thread(delegate ()
		{
			string line;
			while ((line = Console.ReadLine()) != null)
				commands.Add(line);
			commands.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		string last = null;
		Stopwatch clock = Stopwatch.StartNew();
		while (Application.loadedLevelName != "Menu")
		{
			long frameStart = clock.ElapsedMilliseconds;
			session.Step();
			foreach (string sound in Host.Sounds)
				Console.WriteLine("sound: " + sound);
			Host.Sounds.Clear();
			string screen = session.Screen();
			if (!session.Animating && screen != last)
			{
				Console.WriteLine(screen);
				last = screen;
			}
			string command;
			if (!session.Busy && commands.TryTake(out command))
			{
				Console.WriteLine("> " + command);
				string error = session.Do(command);
				if (error != null)
					Console.WriteLine(error);
			}
			if (commands.IsCompleted && !session.Busy)
				break;
			// Sleeps for the rest of a 33 ms frame; a frame that took 40 ms sleeps 0 rather than a
			// negative time.
			Thread.Sleep((int)Math.Max(0, 33 - (clock.ElapsedMilliseconds - frameStart)));
		}
		if (Application.loadedLevelName == "Menu")
			Console.WriteLine("Loaded level Menu");
	}
}
