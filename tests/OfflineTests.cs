using System.Collections.Generic;
using CuckooEngine;
using UnityEngine;
using Xunit;

public class OfflineTests
{
	[Fact]
	public void DragToALegalSquareOnTheHFileMovesAndPassesTheTurn()
	{
		Session s = Play.Start().Run("drag h2 h4");
		Assert.Equal(".......P", s.Rank(4));
		Assert.Equal("PPPPPPP.", s.Rank(2));
		Assert.Contains("MoveSound", Host.Sounds);
		Assert.True(s.Shows("LeftStatus: Waiting") && s.Shows("LeftWaiting <Waiting>"));
		Assert.True(s.Shows("RightStatus: Thinking") && s.Shows("RightThinking <Thinking>"));
	}

	[Fact]
	public void IllegalDropsGoBackWithTheWrongSound()
	{
		Session s = Play.Start().Run("drag e2 e5", "drag g1 i3", "drag e7 e5");
		Assert.Equal(2, Host.Sounds.FindAll(x => x == "WrongSound").Count);
		Assert.Equal("PPPPPPPP", s.Rank(2));
		Assert.Equal("RNBQKBNR", s.Rank(1));
		Assert.Equal("........", s.Rank(5));

		List<Piece> pieces = new List<Piece>();
		s.Scene.Board.transform.GetComponentsInChildren(pieces);
		GameObject pawn = pieces.Find(p => p.Index == 11).gameObject;
		UICamera.Notify(pawn, "OnDragStart", null);
		UICamera.Notify(pawn, "OnDrag", new Vector2(0, -1000));
		UICamera.hoveredObject = null;
		UICamera.Notify(pawn, "OnDragEnd", null);
		s.Settle();
		Assert.Equal("PPPPPPPP", s.Rank(2));
		s.Run("drag d2 d4");
		Assert.Equal("...P....", s.Rank(4));
	}

	[Fact]
	public void TappingAPieceShowsItsMovePointsAndTappingOneMovesIt()
	{
		Session s = Play.Start().Run("click g1");
		Assert.Equal("     * *", s.Marks(3));
		List<PossibleMovePoint> points = new List<PossibleMovePoint>();
		s.Scene.Board.transform.GetComponentsInChildren(points);
		foreach (PossibleMovePoint point in points)
			UICamera.Notify(point.gameObject, "OnSelect", false);
		s.Settle();
		Assert.Equal("........", s.Rank(3));
		s.Run("point f3");
		Assert.Equal(".....N..", s.Rank(3));
		Assert.Equal("        ", s.Marks(3));
	}

	[Fact]
	public void ACaptureFreesTheTakenPiece()
	{
		Session s = Play.Start().Run("drag e2 e4", "drag d7 d5", "drag e4 d5");
		Assert.Equal("...P....", s.Rank(5));
		Assert.Equal("........", s.Rank(4));
		Assert.Contains("CapturedSound", Host.Sounds);
	}

	static Session Promote() => Play.Start().Run("drag a2 a4", "drag b7 b5", "drag a4 b5", "drag a7 a6", "drag b5 a6",
		"drag c8 b7", "drag a6 b7", "drag b8 c6", "drag b7 a8");

	[Fact]
	public void APawnOnTheLastRankPromotesThroughThePanel()
	{
		Session s = Promote();
		Assert.True(s.Shows("Queen <WhiteQueen>") && s.Shows("Knight <WhiteKnight>"));
		s.Run("press Knight");
		Assert.Equal("N..qkbnr", s.Rank(8));
		Assert.False(s.Shows("Queen <WhiteQueen>"));
	}

	[Fact]
	public void UndoAndRedoTakeBackAndReplayPromotionAndCapture()
	{
		Session s = Promote().Run("press Queen", "press Undo");
		Assert.Equal("r..qkbnr", s.Rank(8));
		Assert.Equal(".Ppppppp", s.Rank(7));
		s.Run("press Undo", "press Undo");
		Assert.Equal("rn.qkbnr", s.Rank(8));
		Assert.Equal(".bpppppp", s.Rank(7));
		Assert.Equal("P.......", s.Rank(6));
		s.Run("press Redo", "press Redo", "press Redo");
		Assert.Equal("Q..qkbnr", s.Rank(8));
		Assert.Equal("..pppppp", s.Rank(7));
		Assert.Equal("..n.....", s.Rank(6));
	}

	[Fact]
	public void EnPassantAndCastlingMoveAndUndoTheirSecondPiece()
	{
		Session s = Play.Start().Run("drag e2 e4", "drag d7 d5", "drag e4 e5", "drag f7 f5", "drag e5 f6");
		Assert.Equal("...p....", s.Rank(5));
		s.Run("press Undo");
		Assert.Equal("...pPp..", s.Rank(5));
		s.Run("press Redo", "drag g7 f6", "drag g1 f3", "drag a7 a6", "drag f1 c4", "drag a6 a5", "drag e1 g1");
		Assert.Equal("RNBQ.RK.", s.Rank(1));
		s.Run("press Undo");
		Assert.Equal("RNBQK..R", s.Rank(1));
	}

	[Fact]
	public void CheckShowsOnTheMoversStatus()
	{
		Session s = Play.Start().Run("drag e2 e4", "drag f7 f5", "drag d1 h5");
		Assert.True(s.Shows("RightStatus: Check!") && s.Shows("RightDanger <Danger>"));
		Assert.True(s.Shows("LeftStatus: Waiting"));
	}

	static Session FoolsMate() => Play.Start().Run("drag f2 f3", "drag e7 e5", "drag g2 g4", "drag d8 h4");

	[Fact]
	public void MateOpensTheGameOverDialogWithTheWinner()
	{
		Session s = FoolsMate();
		Assert.True(s.Shows("Result: Black wins!") && s.Shows("WinEffect <BlackWin>"));
		s.Run("drag a2 a3");
		Assert.Equal(".....P..", s.Rank(3));
		s.Run("press Rematch");
		Assert.False(s.Shows("Result: Black wins!"));
		Assert.Equal("PPPPPPPP", s.Rank(2));
		Assert.Equal("pppppppp", s.Rank(7));
	}

	[Fact]
	public void TheThirdRepetitionIsADraw()
	{
		Session s = Play.Start().Run("drag g1 f3", "drag g8 f6", "drag f3 g1", "drag f6 g8");
		Assert.False(s.Shows("GameOverTitle: Game over"));
		s.Run("drag g1 f3", "drag g8 f6", "drag f3 g1", "drag f6 g8");
		Assert.True(s.Shows("Result: Draw by threefold repetition."));
		Assert.False(s.Shows("WinEffect <BlackWin>"));
	}

	[Theory]
	[InlineData("7k/5Q2/8/8/8/8/8/K7 w - - 0 1", 53, 46, GameState.BlackStalemated, GameOverDialog.GameResult.BlackStalemate, "Draw: black is stalemated.")]
	[InlineData("k7/8/8/8/8/8/5q2/7K b - - 0 1", 13, 22, GameState.WhiteStalemated, GameOverDialog.GameResult.WhiteStalemate, "Draw: white is stalemated.")]
	[InlineData("k7/8/8/8/8/8/8/KR6 w - - 99 80", 1, 9, GameState.Draw50, GameOverDialog.GameResult.Draw50, "Draw by the fifty-move rule.")]
	[InlineData("k7/8/8/8/8/8/1q6/KN6 w - - 0 1", 0, 9, GameState.DrawNoMate, GameOverDialog.GameResult.DrawNoMate, "Draw: no one can mate.")]
	public void TheOtherEndStatesGiveTheirResults(string fen, int from, int to, GameState state, GameOverDialog.GameResult result, string text)
	{
		ChessController engine = new ChessController(null);
		engine.newGame(fen);
		Assert.Equal(GameState.Alive, engine.getGameState());
		Assert.NotNull(engine.makeHumanMove(from, to, 0));
		Assert.Equal(state, engine.getGameState());

		Session s = Play.Start();
		s.Scene.Board.GameOverDialog.gameObject.SetActive(true);
		s.Scene.Board.GameOverDialog.SetResult(result);
		Assert.True(s.Shows("Result: " + text));
	}

	[Fact]
	public void RotationsTurnTheBoardAndThePiecesMadeLater()
	{
		Session s = Play.Start().Run("press Menu", "press RotateBoard");
		Assert.Equal("RNBKQBNR", s.Rank(1));
		Assert.StartsWith("1  ", s.Screen().Split('\n')[1]);
		Assert.Equal("''''''''", s.Marks(1));
		s.Run("drag e2 e4");
		Assert.Equal("...P....", s.Rank(4));
		s.Run("press RotateRed", "press RotateBlack", "press RotateBlack");
		Assert.Equal("        ", s.Marks(1));
		Assert.Equal("''''''''", s.Marks(8));
		s.Run("press RotateBlack", "press NewMatch");
		Assert.Equal("        ", s.Marks(2));
		Assert.Equal("        ", s.Marks(7));
	}

	[Fact]
	public void TheMenuOpensAndClosesWithItsTween()
	{
		Session s = Play.Start();
		Assert.False(s.Shows("[Quit]"));
		s.Run("press Menu");
		Assert.True(s.Shows("[Quit]") && s.Shows("[RotateBoard]"));
		s.Run("press Menu");
		Assert.False(s.Shows("[Quit]"));
	}

	[Fact]
	public void QuitAsksAndCancelStaysAndOkLoadsTheMenu()
	{
		Session s = Play.Start().Run("press Menu", "press Quit");
		Assert.True(s.Shows("InfoTitle: Quit game") && s.Shows("[Cancel]"));
		s.Run("press Cancel");
		Assert.False(s.Shows("InfoTitle: Quit game"));
		Assert.Equal("Game", Application.loadedLevelName);
		s.Run("press Quit", "press Ok");
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void TheGameOverOkLoadsTheMenu()
	{
		FoolsMate().Run("press Ok");
		Assert.Equal("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void FriendRequestsWithoutAConnectionCallBackWithAnError()
	{
		Play.Start();
		bool error = false;
		NetworkService.GetInstance().FriendRequestAnswer("bob", true, delegate (bool err, string message) { error = err; });
		Assert.True(error);
	}
}
