/*
 * Connect opens a TCP link, logs in and starts a background thread that only queues the lines it
 * receives. Update drains that queue on the main thread, and Handle splits each line on tabs and
 * calls the public callbacks chosen by its first field, recording avatars, the opponent's name and
 * chat lines as it goes. Every outgoing command is one tab-joined line written by Send. Friend
 * requests and answers queue their callback, and each later "sent" line takes the oldest one.
 */
using UnityEngine;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// The connection to the game server: tab-separated lines over TCP, read on a background thread
/// and handed to the game in Update. It also keeps the chat history and the friend list.
/// </summary>
public class NetworkService : MonoBehaviour
{
	private static NetworkService instance;

	[HideInInspector]
	public string Username;
	[HideInInspector]
	public string oppName;

	/// <summary>
	/// This is a list so that several chat views can each add and remove their own handler. Handle
	/// calls the handlers over a copy, so a handler may remove itself while it runs.
	/// </summary>
	public List<Action<string, string>> OnFriendMessages = new List<Action<string, string>>();
	public Action<string> OnFriendRequest;
	public Action<string, bool> OnFriendRequestAnswer;
	/// <summary>The argument is true when the player plays white.</summary>
	public Action<bool> OnStart;
	public Action OnView;
	public Action<int, int, int> OnMove;
	public Action<string, string> OnClaim;

	private TcpClient client;
	private StreamWriter writer;
	/// <summary>
	/// The reader thread adds to this queue and Update takes from it, which is why it is a
	/// concurrent queue.
	/// </summary>
	private ConcurrentQueue<string> inbox = new ConcurrentQueue<string>();
	private Queue<Action<bool, string>> sentCallbacks = new Queue<Action<bool, string>>();
	private Dictionary<string, int> avatars = new Dictionary<string, int>();
	private Dictionary<string, List<string>> chats = new Dictionary<string, List<string>>();
	private List<FriendInfo> friends = new List<FriendInfo>();

	/// <summary>
	/// Creates the component on first use, and again after a destroy, because OnDestroy clears the
	/// field.
	/// </summary>
	public static NetworkService GetInstance()
	{
		if (instance == null)
			instance = new GameObject("NetworkService").AddComponent<NetworkService>();
		return instance;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
		if (client != null)
			client.Close();
	}

	public void Connect(string host, int port, string user)
	{
		// TcpClient's constructor connects at once and throws on failure, before the writer or the
		// reader thread exist.
		client = new TcpClient(host, port);
		writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
		StreamReader reader = new StreamReader(client.GetStream());
		// The thread ends when ReadLine returns null at the end of the stream, or when Close in
		// OnDestroy makes the read throw.
		Thread thread = new Thread(delegate ()
		{
			try
			{
				string line;
				while ((line = reader.ReadLine()) != null)
					inbox.Enqueue(line);
			}
			catch (IOException) { }
			catch (ObjectDisposedException) { }
		});
		thread.IsBackground = true;
		thread.Start();

		Username = user;
		Send("login", user, Setting.AvatarId.ToString());
		RefreshFriendsCache();
	}

	/// <summary>
	/// A field must not contain a tab or a newline, or the receiver splits the line wrongly. Before
	/// Connect the writer is null, so this throws.
	/// </summary>
	private void Send(params string[] parts)
	{
		writer.WriteLine(string.Join("\t", parts));
	}

	public void Play()
	{
		Send("play");
	}

	public void Watch()
	{
		Send("watch");
	}

	public void SendMove(int from, int to, int promoteTo)
	{
		Send("move", from.ToString(), to.ToString(), promoteTo.ToString());
	}

	/// <summary>
	/// claim is win, draw or lose.
	/// </summary>
	public void Claim(string claim)
	{
		Send("claim", claim);
	}

	public void SendChat(string to, string text)
	{
		Send("chat", to, text);
		// The line is recorded locally without waiting for the server, so the reload ChatDialog
		// does right after Send already shows it.
		GetChatHistory(to).Add(Username + ": " + text);
	}

	public List<string> GetChatHistory(string peer)
	{
		if (!chats.ContainsKey(peer))
			chats[peer] = new List<string>();
		return chats[peer];
	}

	public int GetAvatarId(string uid)
	{
		int id;
		return avatars.TryGetValue(uid, out id) ? id : 0;
	}

	/// <summary>
	/// A null target is the player's opponent. The callback gets true and a message on error.
	/// </summary>
	public void FriendRequest(string target, Action<bool, string> callback)
	{
		SendWithAnswer(callback, "friend", target ?? "");
	}

	public void FriendRequestAnswer(string target, bool accept, Action<bool, string> callback)
	{
		SendWithAnswer(callback, "friendAnswer", target, accept ? "1" : "0");
	}

	private void SendWithAnswer(Action<bool, string> callback, params string[] parts)
	{
		// The callback is answered at once with the error flag and nothing is queued, so
		// sentCallbacks holds entries only for lines actually sent.
		if (writer == null)
		{
			if (callback != null)
				callback(true, "Not connected");
			return;
		}
		sentCallbacks.Enqueue(callback);
		Send(parts);
	}

	public void RefreshFriendsCache()
	{
		// The cache is replaced when the result arrives. Errors are ignored, since no error
		// callback is given.
		PlayFabClientAPI.GetFriendsList(new GetFriendsListRequest(), delegate (GetFriendsListResult result)
		{
			friends = result.Friends;
		}, null);
	}

	public List<FriendInfo> GetFriendCache()
	{
		return friends;
	}

	void Update()
	{
		string line;
		while (inbox.TryDequeue(out line))
			Handle(line.Split('\t'));
	}

	private void Handle(string[] m)
	{
		switch (m[0])
		{
		case "start":
			oppName = m[1];
			// Example: "start\topp\t4\t1" sets oppName to opp, stores avatar 4 both for that name
			// and as the current opponent's, and reports white.
			Setting.CurrentOppAvatarId = avatars[m[1]] = int.Parse(m[2]);
			if (OnStart != null)
				OnStart(m[3] == "1");
			break;
		case "view":
			Setting.ViewerData["uid1"] = m[1];
			Setting.ViewerData["uid2"] = m[3];
			avatars[m[1]] = int.Parse(m[2]);
			avatars[m[3]] = int.Parse(m[4]);
			if (OnView != null)
				OnView();
			break;
		case "move":
			if (OnMove != null)
				OnMove(int.Parse(m[1]), int.Parse(m[2]), int.Parse(m[3]));
			break;
		case "claim":
			if (OnClaim != null)
				OnClaim(m[1], m[2]);
			break;
		case "chat":
			GetChatHistory(m[1]).Add(m[1] + ": " + m[2]);
			foreach (Action<string, string> listener in OnFriendMessages.ToArray())
				listener(m[1], m[2]);
			break;
		case "friend":
			if (OnFriendRequest != null)
				OnFriendRequest(m[1]);
			break;
		case "friendAnswer":
			if (OnFriendRequestAnswer != null)
				OnFriendRequestAnswer(m[1], m[2] == "1");
			break;
		case "sent":
			// Throws if no request is waiting. A field of "1" gives the callback false and
			// "Delivered"; any other value gives true, marking the error, and "Not delivered".
			Action<bool, string> callback = sentCallbacks.Dequeue();
			if (callback != null)
				callback(m[1] != "1", m[1] == "1" ? "Delivered" : "Not delivered");
			break;
		}
	}
}
