// Stand-in for the game's online server, on loopback: it pairs players two by two, relays moves,
// claims, chat, friend requests and answers, and feeds viewers the newest game. Tab-separated
// lines over TCP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class GameServer
{
	class Client
	{
		public string Name, Avatar;
		public StreamWriter Writer;
		public Game Game;
	}

	class Game
	{
		public Client White, Black;
		public List<string> Moves = new List<string>();
		public List<Client> Viewers = new List<Client>();
	}

	readonly TcpListener listener;
	readonly List<Client> clients = new List<Client>();
	Client waiting;
	Game newest;

	public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

	/// <summary>Port 0 takes a free one.</summary>
	public GameServer(int port)
	{
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		new Thread(Accept) { IsBackground = true }.Start();
	}

	public static void Main(string[] args)
	{
		GameServer server = new GameServer(int.Parse(args[0]));
		Console.WriteLine("Game server on 127.0.0.1:" + server.Port);
		Thread.Sleep(Timeout.Infinite);
	}

	void Accept()
	{
		while (true)
		{
			TcpClient tcp = listener.AcceptTcpClient();
			new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
		}
	}

	void Serve(TcpClient tcp)
	{
		Client client = new Client { Writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\n" } };
		StreamReader reader = new StreamReader(tcp.GetStream());
		try
		{
			string line;
			while ((line = reader.ReadLine()) != null)
				lock (clients) Handle(client, line.Split('\t'));
		}
		catch (IOException) { }
		lock (clients)
		{
			clients.Remove(client);
			if (waiting == client) waiting = null;
		}
	}

	void Handle(Client c, string[] m)
	{
		switch (m[0])
		{
		case "login":
			c.Name = m[1];
			c.Avatar = m[2];
			clients.Add(c);
			break;
		case "play":
			if (waiting == null || waiting == c)
			{
				waiting = c;
				break;
			}
			Game game = newest = new Game { White = waiting, Black = c };
			waiting = null;
			game.White.Game = c.Game = game;
			Send(game.White, "start", c.Name, c.Avatar, "1");
			Send(c, "start", game.White.Name, game.White.Avatar, "0");
			break;
		case "watch":
			if (newest == null) break;
			newest.Viewers.Add(c);
			Send(c, "view", newest.White.Name, newest.White.Avatar, newest.Black.Name, newest.Black.Avatar);
			foreach (string move in newest.Moves) Send(c, move);
			break;
		case "move":
			string line = string.Join("\t", m);
			c.Game.Moves.Add(line);
			ToOthers(c, line);
			break;
		case "claim":
			ToOthers(c, "claim", c.Name, m[1]);
			break;
		case "chat":
			Deliver(c, m[1], "chat", c.Name, m[2]);
			break;
		case "friend":
			Send(c, "sent", Deliver(c, m[1], "friend", c.Name) ? "1" : "0");
			break;
		case "friendAnswer":
			Send(c, "sent", Deliver(c, m[1], "friendAnswer", c.Name, m[2]) ? "1" : "0");
			break;
		}
	}

	static void Send(Client to, params string[] parts)
	{
		try { to.Writer.WriteLine(string.Join("\t", parts)); }
		catch (IOException) { }
		catch (ObjectDisposedException) { }
	}

	static Client Opponent(Client c) => c.Game == null ? null : c.Game.White == c ? c.Game.Black : c.Game.White;

	/// <summary>To the opponent and the game's viewers.</summary>
	void ToOthers(Client c, params string[] parts)
	{
		if (c.Game == null) return;
		Send(Opponent(c), parts);
		foreach (Client viewer in c.Game.Viewers) Send(viewer, parts);
	}

	/// <summary>An empty name is the sender's opponent.</summary>
	bool Deliver(Client from, string to, params string[] parts)
	{
		Client target = to == "" ? Opponent(from) : clients.Find(x => x.Name == to);
		if (target == null) return false;
		Send(target, parts);
		return true;
	}
}
