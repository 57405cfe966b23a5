using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the example's session without real time: frames until it settles.</summary>
static class Play
{
	public static Session Start(params string[] args)
	{
		Session session = new Session(args);
		Settle(session);
		Host.Sounds.Clear();
		return session;
	}

	public static void Settle(this Session session)
	{
		for (int i = 0; i < 3000 && (i < 3 || session.Busy); i++)
			session.Step();
	}

	public static Session Run(this Session session, params string[] commands)
	{
		foreach (string command in commands)
		{
			Assert.Null(session.Do(command));
			session.Settle();
		}
		return session;
	}

	/// <summary>One rank as seen, a character a square: a piece letter or '.'.</summary>
	public static string Rank(this Session session, int rank)
	{
		string line = session.Screen().Split('\n').First(l => l.StartsWith(rank + "  "));
		return new string(Enumerable.Range(0, 8).Select(i => line[3 + i * 3]).ToArray());
	}

	/// <summary>The markers of one rank as seen: '*' a move point, '\'' a turned piece.</summary>
	public static string Marks(this Session session, int rank)
	{
		string line = session.Screen().Split('\n').First(l => l.StartsWith(rank + "  "));
		return new string(Enumerable.Range(0, 8).Select(i => line[4 + i * 3]).ToArray());
	}

	public static bool Shows(this Session session, string line) => session.Screen().Split('\n').Contains(line);
}
