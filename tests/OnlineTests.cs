using System;
using System.IO;
using System.Net.Sockets;
using System.Linq;
using System.Threading;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

/// <summary>The other side of a game: a socket speaking the protocol.</summary>
class Peer : IDisposable
{
	readonly TcpClient tcp;
	readonly StreamWriter writer;
	readonly StreamReader reader;

	public Peer(string name)
	{
		tcp = new TcpClient("127.0.0.1", OnlineTests.Server.Port) { ReceiveTimeout = 5000 };
		writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\n" };
		reader = new StreamReader(tcp.GetStream());
		Send("login", name, "3");
	}

	public void Send(params string[] parts) => writer.WriteLine(string.Join("\t", parts));

	public string Expect(string start)
	{
		string line;
		while (!(line = reader.ReadLine()).StartsWith(start)) { }
		return line;
	}

	public void Dispose() => tcp.Close();
}

public class OnlineTests
{
	public static readonly GameServer Server = new GameServer(0);

	static Session Join(string me, Peer opponent, params string[] options)
	{
		Session s = new Session(new[] { "--server", "127.0.0.1:" + Server.Port, "--user", me }.Concat(options).ToArray());
		Thread.Sleep(200);
		return s;
	}

	static Session Join(string me, Peer opponent)
	{
		Session s = Join(me, opponent, new string[0]);
		opponent.Send("play");
		opponent.Expect("start\t" + me);
		Until(s, () => s.Shows("[ChatRight]"));
		s.Settle();
		return s;
	}

	static void Until(Session s, Func<bool> done)
	{
		for (int i = 0; i < 500 && !done(); i++)
		{
			s.Step();
			Thread.Sleep(10);
		}
		Assert.True(done());
	}

	[Fact]
	public void MovesReachTheOtherSide()
	{
		using Peer bob = new Peer("bob1");
		Session s = Join("al1", bob);
		Assert.True(s.Shows("LeftName: al1") && s.Shows("RightName: bob1") && s.Shows("RightAvatar <Avatar3>"));
		s.Run("drag e2 e4", "drag d7 d5");
		Assert.Equal("move\t12\t28\t0", bob.Expect("move"));
		Assert.Equal("........", s.Rank(5));
		bob.Send("move", "52", "36", "0");
		Until(s, () => s.Rank(5) == "....p...");
	}

	[Fact]
	public void TheClockCountsDownAndTimesOut()
	{
		using Peer bob = new Peer("bob2");
		Session s = Join("al2", bob);
		Assert.True(s.Shows("LeftClock: 60") && s.Shows("LeftMask <Mask>"));
		Host.Run(1);
		Assert.True(s.Shows("LeftClock: 59"));
		Host.Run(51);
		Assert.True(s.Shows("LeftClock: 8") && Host.Sounds.Contains("WarningSound"));
		Host.Run(8);
		Assert.True(s.Shows("LeftClock: 0") && !s.Shows("LeftMask <Mask>"));
	}

	[Fact]
	public void ResigningLosesAndEndsTheClaims()
	{
		using Peer bob = new Peer("bob3");
		Session s = Join("al3", bob).Run("press Claims");
		Assert.Equal(120, s.Scene.Board.GameOnlineControl.OnlineMenu.Bg.GetComponent<ClaimGrid>().ClaimDraw.Background.width);
		s.Run("press ClaimLose");
		Assert.True(s.Shows("Result: You lose.") && !s.Shows("[Claims]"));
		bob.Expect("claim\tal3\tlose");
	}

	[Fact]
	public void ADrawNeedsBothClaims()
	{
		using Peer bob = new Peer("bob4");
		Session s = Join("al4", bob).Run("press Claims", "press ClaimDraw");
		Assert.False(s.Shows("Result: Draw by agreement."));
		bob.Expect("claim\tal4\tdraw");
		bob.Send("claim", "draw");
		Until(s, () => s.Shows("Result: Draw by agreement."));
	}

	[Fact]
	public void AWinIsClaimedOnlyAfterTheOpponentsTimeOut()
	{
		using Peer bob = new Peer("bob5");
		Session s = Join("al5", bob).Run("drag e2 e4", "press Claims", "press ClaimWin");
		Assert.True(s.Shows("InfoContent: You can claim a win only when your opponent's time has run out."));
		s.Run("press Ok");
		Host.Run(61);
		s.Run("press ClaimWin");
		Assert.True(s.Shows("Result: You win!"));
		bob.Expect("claim\tal5\twin");
	}

	[Fact]
	public void RematchOnlineOpensTheChat()
	{
		using Peer bob = new Peer("bob6");
		Session s = Join("al6", bob);
		Assert.True(s.Shows("NewMatchLabel: Chat") && !s.Shows("[Undo]"));
		s.Run("press NewMatch");
		Assert.True(s.Shows("ChatTitle: bob6"));
	}

	[Fact]
	public void ChatShowsInTheBubbleAndTheHistory()
	{
		using Peer bob = new Peer("bob7");
		Session s = Join("al7", bob);
		bob.Send("chat", "al7", "hello");
		Until(s, () => s.Shows("RightBubble: hello"));
		Host.Run(3.1f);
		Assert.False(s.Shows("RightBubble: hello"));
		s.Run("press ChatRight", "type hi", "press Send");
		Assert.Equal("chat\tal7\thi", bob.Expect("chat"));
		bob.Send("chat", "al7", "bye");
		Until(s, () => s.Shows("ChatHistory: bob7: hello | al7: hi | bob7: bye"));
		NetworkService service = NetworkService.GetInstance();
		Host.Clear();
		Assert.Empty(service.OnFriendMessages);
	}

	[Fact]
	public void AnAcceptedFriendRequestAddsTheFriendAndAnswers()
	{
		using Peer bob = new Peer("bob8");
		Session s = Join("al8", bob);
		bob.Send("friend", "al8");
		Until(s, () => s.Shows("InfoContent: bob8 wants to be your friend."));
		s.Run("press Ok");
		Assert.Equal("friendAnswer\tal8\t1", bob.Expect("friendAnswer"));
		Until(s, () => !s.Shows("[FriendRight]") && !s.Shows("[FriendLeft]"));
		Assert.Contains(NetworkService.GetInstance().GetFriendCache(), f => f.Username == "bob8" && f.Tags[0] == "3");
	}

	[Fact]
	public void TheOwnNameRequestReachesTheOpponentAndTheAnswerShows()
	{
		using Peer bob = new Peer("bob9");
		Session s = Join("al9", bob).Run("press FriendLeft");
		bob.Expect("friend\tal9");
		Until(s, () => s.Shows("InfoContent: The friend request was sent."));
		Assert.False(s.Shows("[FriendLeft]"));
		bob.Send("friendAnswer", "al9", "1");
		Until(s, () => s.Shows("InfoContent: Your friend request was accepted."));
	}

	[Fact]
	public void AViewerSeesTheMovesAndTheResultWithNames()
	{
		using Peer white = new Peer("vw1"), black = new Peer("vw2");
		white.Send("play");
		black.Send("play");
		black.Expect("start");
		white.Send("move", "12", "28", "0");
		black.Expect("move");
		PlayFabClientAPI.AddFriend(new AddFriendRequest { FriendUsername = "vw1" }, null, null);
		Session s = Join("carol", white, "--watch");
		Until(s, () => s.Rank(4) == "....P..." && s.Shows("RightName: vw2"));
		Assert.True(s.Shows("[FriendRight]") && !s.Shows("[FriendLeft]") && !s.Shows("[ChatLeft]"));
		black.Send("move", "52", "36", "0");
		Until(s, () => s.Rank(5) == "....p...");
		black.Send("claim", "lose");
		Until(s, () => s.Shows("Result: vw1 wins against vw2."));
		s.Run("press Ok");
		Assert.False(s.Shows("GameOverTitle: Game over"));
		Assert.Equal("Game", Application.loadedLevelName);
	}
}
