/*
 * Runs a chess game on the board: the engine decides legality and game state, while BoardData owns
 * the piece objects and their placement. A drag or tap passes through CanDragPiece and TryMove to
 * the engine. PlayMove then moves the pieces, sends the move when online, and starts Landing,
 * which waits until the piece sits in its slot before AfterMove checks for game over and, in a
 * challenge, plays the engine's answer. Network callbacks set in Start bring in the opponent's
 * moves and claims.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CuckooEngine;

/// <summary>
/// The chess board of the game screen. It keeps the engine's game and BoardData's pieces in step,
/// takes the player's drags and taps, and drives the panels, the promotion panel and the game-over
/// dialog, offline (two players on one screen, or a challenge) and online.
/// </summary>
public class Board : MonoBehaviour, GUIInterface
{
	public Transform TopLeft;
	public Transform TopRight;
	public Transform BottomLeft;
	public Transform BottomRight;

	public GameObject PiecePrototype;
	public GameObject MovePointPrototype;

	public PromotePanel PromotePanel;
	public GameOverDialog GameOverDialog;
	public GameOnlineControl GameOnlineControl;
	public InfomationDialog InfomationDialog;
	public GameContainer GameContainer;

	public Profile LeftProfile;
	public Profile RightProfile;
	public PlayerStatusController LeftStatus;
	public PlayerStatusController RightStatus;

	/// <summary>
	/// Kept here so that pieces made later get the same turn.
	/// </summary>
	[HideInInspector]
	public bool Flip;
	/// <summary>
	/// When set, TurnPieces asks GameContainer to turn that side's pieces again after every board
	/// rebuild.
	/// </summary>
	[HideInInspector]
	public bool RedFlip;
	[HideInInspector]
	public bool BlackFlip;

	private BoardData data;
	private ChessController engine;
	/// <summary>
	/// One marker per cell, indexed like the engine's squares; only the targets of the selected
	/// piece are active.
	/// </summary>
	private GameObject[] movePoints = new GameObject[BoardData.NUMBER_OF_CELL];
	private Piece selected;

	/// <summary>
	/// Moves whose piece has not landed yet.
	/// </summary>
	private int moving;
	/// <summary>
	/// While this is true, the engine waits for a choice on the promotion panel, and promoteFrom
	/// and promoteTarget hold the pending move.
	/// </summary>
	private bool promoting;
	private int promoteFrom;
	private int promoteTarget;
	private bool gameOver;

	private bool online;
	/// <summary>
	/// The player's colour; it is consulted only online or in a challenge.
	/// </summary>
	private bool playerWhite = true;
	private bool oppTimedOut;
	/// <summary>
	/// Names that have claimed a draw in this game; because it is a set, repeated claims from one
	/// name count once.
	/// </summary>
	private HashSet<string> drawClaims = new HashSet<string>();

	void Start()
	{
		data = new BoardData(TopLeft, TopRight, BottomLeft, BottomRight, PiecePrototype);
		engine = new ChessController(this);
		PromotePanel.setEngine(engine);

		for (int i = 0; i < movePoints.Length; i++)
		{
			GameObject point = (GameObject)Instantiate(MovePointPrototype);
			point.transform.parent = transform;
			point.transform.localPosition = data.GetPositionFromIndex(i);
			point.GetComponent<PossibleMovePoint>().Index = i;
			movePoints[i] = point;
		}

		NetworkService service = NetworkService.GetInstance();
		service.OnStart = StartOnline;
		service.OnView = StartView;
		service.OnMove = ReceiveMove;
		service.OnClaim = ReceiveClaim;
		// Online, the right panel holds the opponent, and its clock running out is what lets
		// ClaimWin succeed.
		RightProfile.OnTimeOut = delegate { oppTimedOut = true; };

		LeftProfile.SetSide(true);
		RightProfile.SetSide(false);
		NewGame();
	}

	private void NewGame()
	{
		string fen = null;
		int turns = 0;
		if (Setting.IsChallenge)
		{
			// Takes line ChallengeLevel of the Challenges text and splits it at its first space
			// into a turn limit and a FEN position, so "5 <fen>" gives five turns.
			string[] challenge = Resources.Load<TextAsset>("Challenges").text.Split('\n')[Setting.ChallengeLevel].Trim().Split(new[] { ' ' }, 2);
			turns = int.Parse(challenge[0]);
			fen = challenge[1];
		}
		engine.newGame(fen);
		if (Setting.IsChallenge)
		{
			// The player takes the side to move in the challenge position.
			playerWhite = engine.whiteMove();
			GameOnlineControl.SetNumberOfTurnToWin(turns);
		}

		gameOver = false;
		promoting = false;
		oppTimedOut = false;
		drawClaims.Clear();
		ClearPossibleMove();
		PromotePanel.Hide();
		GameOverDialog.gameObject.SetActive(false);
		SetBoard(engine.getBoard(), true);
		ShowStatus();
	}

	private void SetBoard(int[] board, bool animation)
	{
		data.SetBoard(board, animation);
		TurnPieces();
	}

	private void TurnPieces()
	{
		if (RedFlip)
			GameContainer.FlipRed(true);
		if (BlackFlip)
			GameContainer.FlipBlack(true);
	}

	public bool IsOnline()
	{
		return online;
	}

	/// <summary>
	/// Only the side to move, and online or in a challenge only the player's own side, while no
	/// move is landing and the game goes on.
	/// </summary>
	public bool CanDragPiece(Piece piece)
	{
		return !gameOver && moving == 0 && !promoting && !Setting.IsViewer
			&& piece.IsRedPiece() == engine.whiteMove()
			&& (!online && !Setting.IsChallenge || playerWhite == engine.whiteMove());
	}

	public void PieceSelected(Piece piece)
	{
		if (!CanDragPiece(piece))
			return;

		ClearPossibleMove();
		selected = piece;
		foreach (Move m in engine.getLegalMoves(piece.Index))
			movePoints[m.to].SetActive(true);
	}

	public void ClearPossibleMove()
	{
		foreach (GameObject point in movePoints)
		{
			if (point)
				point.SetActive(false);
		}
	}

	public void PieceReposition(Piece piece)
	{
		piece.transform.localPosition = data.GetPositionFromIndex(piece.Index);
	}

	/// <summary>
	/// A piece dropped off the board or on an illegal square goes back to its own cell; the
	/// wrong-move sound plays only when it was dropped on a different cell.
	/// </summary>
	public void PieceRelease(Piece piece)
	{
		int target = data.GetIndexFromPosition(piece);
		if (data.IsOutSideBoard(piece) || !TryMove(piece.Index, target))
		{
			PieceReposition(piece);
			if (target != piece.Index)
				piece.PlayWrongSound();
		}
	}

	public void MovePointSelected(int index)
	{
		if (selected && movePoints[index].activeSelf && CanDragPiece(selected))
			TryMove(selected.Index, index);
	}

	/// <summary>
	/// False when the move is illegal. A pawn reaching the last rank waits for the promotion panel.
	/// </summary>
	private bool TryMove(int from, int to)
	{
		// The pending squares are saved first so that reportPromoteMove can rebuild the move. A
		// null move with promoting set still counts as accepted, so PieceRelease does not snap the
		// piece back.
		promoteFrom = from;
		promoteTarget = to;
		Move m = engine.makeHumanMove(from, to, 0);
		if (m != null)
			PlayMove(m, true);
		return m != null || promoting;
	}

	public void requestPromotePiece()
	{
		promoting = true;
		ClearPossibleMove();
		PromotePanel.Show(engine.whiteMove());
	}

	public void reportPromoteMove()
	{
		promoting = false;
		// Relies on the engine's board already holding the promoted piece on the target square.
		PlayMove(new Move { from = promoteFrom, to = promoteTarget, promoteTo = engine.getBoard()[promoteTarget] }, true);
	}

	/// <summary>
	/// Shows a move the engine has made. Castling also moves the rook; en passant puts the taken
	/// pawn into the target's slot so that MovePiece frees it.
	/// </summary>
	private void PlayMove(Move m, bool send)
	{
		ClearPossibleMove();
		Piece[] pieces = data.GetBoardPieces();
		Piece piece = pieces[m.from];
		Piece.PieceType type = piece.GetPieceType();

		// En passant is a pawn changing file onto an empty cell; the taken pawn stands on the
		// target's file and the start's rank. A move from 36 to 43 gives taken = 43 % 8 + 36 / 8 *
		// 8 = 3 + 32 = 35.
		if ((type == Piece.PieceType.WhitePawn || type == Piece.PieceType.BlackPawn) && m.from % 8 != m.to % 8 && pieces[m.to] == null)
		{
			int taken = m.to % 8 + m.from / 8 * 8;
			pieces[m.to] = pieces[taken];
			pieces[taken] = null;
		}
		// Castling is a two-cell king step, and the rook moves to the cell between: a move from 4
		// to 6 moves the rook from 7 to 5, and a move from 4 to 2 moves it from 0 to 3.
		if ((type == Piece.PieceType.WhiteKing || type == Piece.PieceType.BlackKing) && Mathf.Abs(m.to - m.from) == 2)
			data.MovePiece(m.to > m.from ? m.from + 3 : m.from - 4, (m.from + m.to) / 2, 0);
		data.MovePiece(m.from, m.to, m.promoteTo);

		// Only the local player's moves are sent; received, redone and engine moves pass send =
		// false.
		if (send && online)
			NetworkService.GetInstance().SendMove(m.from, m.to, m.promoteTo);
		ShowStatus();
		StartCoroutine(Landing(piece, m.to));
	}

	IEnumerator Landing(Piece piece, int index)
	{
		// While moving is above zero, CanDragPiece, Undo, Redo and ReMatch all refuse.
		moving++;
		// Checks once per frame until BoardData shows this piece in the target slot.
		while (data.GetBoardPieces()[index] != piece)
			yield return null;
		moving--;
		AfterMove();
	}

	/// <summary>
	/// Ends the game when the engine says so. In a challenge each of the player's moves takes one off
	/// the counter, and the engine answers.
	/// </summary>
	private void AfterMove()
	{
		GameState state = engine.getGameState();
		if (state != GameState.Alive)
		{
			GameOver(Result(state));
		}
		else if (Setting.IsChallenge && !gameOver && engine.whiteMove() != playerWhite)
		{
			// Runs after the player's move: a counter of 1 drops to 0, which is a loss shown as
			// -1. Otherwise the new count is shown and the engine's reply is played without
			// sending.
			int left = GameOnlineControl.GetChallengeMoveLeft() - 1;
			if (left <= 0)
			{
				GameOnlineControl.SetNumberOfTurnToWin(-1);
				GameOver(GameOverDialog.GameResult.Lose);
				return;
			}
			GameOnlineControl.SetNumberOfTurnToWin(left);
			PlayMove(engine.computerMove(), false);
		}
	}

	private GameOverDialog.GameResult Result(GameState state)
	{
		switch (state)
		{
		case GameState.WhiteMated:
			return WinnerResult(false);
		case GameState.BlackMated:
			return WinnerResult(true);
		case GameState.WhiteStalemated:
			return GameOverDialog.GameResult.WhiteStalemate;
		case GameState.BlackStalemated:
			return GameOverDialog.GameResult.BlackStalemate;
		case GameState.Draw50:
			return GameOverDialog.GameResult.Draw50;
		case GameState.DrawRep:
			return GameOverDialog.GameResult.DrawRep;
		case GameState.DrawNoMate:
			return GameOverDialog.GameResult.DrawNoMate;
		}
		return GameOverDialog.GameResult.Undefined;
	}

	private GameOverDialog.GameResult WinnerResult(bool whiteWins)
	{
		if (Setting.IsViewer)
		{
			GameOverDialog.PlayerPlayRed = whiteWins;
			GameOverDialog.ViewerWin = whiteWins ? LeftProfile.TheUID : RightProfile.TheUID;
			GameOverDialog.ViewerLose = whiteWins ? RightProfile.TheUID : LeftProfile.TheUID;
			return GameOverDialog.GameResult.Win;
		}
		if (!online && !Setting.IsChallenge)
			return whiteWins ? GameOverDialog.GameResult.PvPRedWin : GameOverDialog.GameResult.PvPBlackWin;

		GameOverDialog.PlayerPlayRed = playerWhite;
		return whiteWins == playerWhite ? GameOverDialog.GameResult.Win : GameOverDialog.GameResult.Lose;
	}

	private void GameOver(GameOverDialog.GameResult result)
	{
		gameOver = true;
		LeftProfile.StopClock();
		RightProfile.StopClock();
		ClearPossibleMove();
		GameOverDialog.gameObject.SetActive(true);
		GameOverDialog.SetResult(result);
		if (online)
			GameOnlineControl.SetEnableClaim(false);
	}

	/// <summary>
	/// The side to move is Thinking, or Checked; the other Waiting. Online, its clock runs.
	/// </summary>
	private void ShowStatus()
	{
		// The left panel moves when its colour is the side to move. Both clocks stop first, so
		// only the mover's clock restarts, at TURN_TIME_OUT.
		bool leftMoves = engine.whiteMove() == LeftProfile.IsRed;
		Profile.PlayerStatus mover = engine.inCheck() ? Profile.PlayerStatus.Checked : Profile.PlayerStatus.Thinking;
		SetStatus(LeftProfile, LeftStatus, leftMoves ? mover : Profile.PlayerStatus.Waiting);
		SetStatus(RightProfile, RightStatus, leftMoves ? Profile.PlayerStatus.Waiting : mover);

		LeftProfile.StopClock();
		RightProfile.StopClock();
		if (online && !gameOver)
		{
			Profile clock = leftMoves ? LeftProfile : RightProfile;
			clock.SetClock(Setting.TURN_TIME_OUT);
			clock.StartClock();
		}
	}

	private void SetStatus(Profile profile, PlayerStatusController controller, Profile.PlayerStatus status)
	{
		profile.SetStatus(status);
		controller.SetState(status);
	}

	public void Undo()
	{
		// Undo and Redo work offline only and never during a landing or a pending promotion.
		if (online || moving > 0 || promoting)
			return;
		Move m = engine.undoMove();
		if (m == null)
			return;

		int[] board = engine.getBoard();
		// After undoMove the engine's board is the earlier position, while BoardData still holds
		// the piece on m.to, from which it is moved back to m.from.
		Piece piece = data.GetBoardPieces()[m.to];
		if (m.promoteTo != 0)
			piece.SetPieceType(Piece.FromEngineType(board[m.from]));

		// A capture whose target cell is empty again after the undo was en passant, so the pawn is
		// rebuilt on the target's file and the start's rank instead of on the target.
		bool enPassant = m.captured != 0 && board[m.to] == 0;
		data.UndoMovePiece(m.to % 8, m.to / 8, m.from % 8, m.from / 8, enPassant ? 0 : m.captured);
		if (enPassant)
			data.CreatePieceIfNotExist(m.to % 8, m.from / 8, m.captured, false);
		// Returns the rook over the same cells that PlayMove computed, in reverse.
		if ((board[m.from] == 1 || board[m.from] == 7) && Mathf.Abs(m.to - m.from) == 2)
		{
			int rookFrom = m.to > m.from ? m.from + 3 : m.from - 4;
			int rookTo = (m.from + m.to) / 2;
			data.UndoMovePiece(rookTo % 8, rookTo / 8, rookFrom % 8, rookFrom / 8, 0);
		}
		TurnPieces();
		ShowStatus();
		StartCoroutine(Landing(piece, m.from));
	}

	public void Redo()
	{
		if (online || moving > 0 || promoting)
			return;
		Move m = engine.redoMove();
		if (m != null)
			PlayMove(m, false);
	}

	public void ReMatch()
	{
		if (moving == 0)
			NewGame();
	}

	private void StartOnline(bool white)
	{
		NetworkService service = NetworkService.GetInstance();
		online = true;
		playerWhite = white;
		GameOnlineControl.SetOnline();
		SetPanel(LeftProfile, service.Username, white);
		SetPanel(RightProfile, service.oppName, !white);
		NewGame();
		GameOnlineControl.TestShowFriendBtn();
	}

	private void StartView()
	{
		online = true;
		GameOnlineControl.SetOnline();
		SetPanel(LeftProfile, (string)Setting.ViewerData["uid1"], true);
		SetPanel(RightProfile, (string)Setting.ViewerData["uid2"], false);
		GameOnlineControl.RefreshAvatarInViewMode();
		NewGame();
		GameOnlineControl.TestShowFriendBtn();
	}

	private void SetPanel(Profile profile, string uid, bool white)
	{
		profile.SetUID(uid);
		profile.SetName(uid);
		profile.SetSide(white);
	}

	private void ReceiveMove(int from, int to, int promoteTo)
	{
		if (gameOver)
			return;
		// Received moves go through makeHumanMove with the sent promotion, and an illegal move is
		// dropped. A viewer rebuilds the board without animation instead of playing the move.
		Move m = engine.makeHumanMove(from, to, promoteTo);
		if (m == null)
			return;
		if (Setting.IsViewer)
		{
			SetBoard(engine.getBoard(), false);
			ShowStatus();
			AfterMove();
		}
		else
			PlayMove(m, false);
	}

	/// <summary>
	/// A claim of win or lose ends the game at once; a draw needs both players' claims.
	/// </summary>
	private void ReceiveClaim(string from, string claim)
	{
		if (gameOver)
			return;
		// A player receives only the opponent's claims, so the sender is white exactly when the
		// player is not; a viewer matches the sender against the left panel's uid. "win" from
		// white or "lose" from black gives white the game.
		bool fromWhite = Setting.IsViewer ? from == LeftProfile.TheUID : !playerWhite;
		if (claim != "draw")
			GameOver(WinnerResult(fromWhite == (claim == "win")));
		else if (drawClaims.Add(from) && drawClaims.Count == 2)
			GameOver(GameOverDialog.GameResult.DrawAgree);
	}

	public void ClaimLose()
	{
		if (!online || gameOver)
			return;
		NetworkService.GetInstance().Claim("lose");
		GameOver(WinnerResult(!playerWhite));
	}

	public void ClaimDraw()
	{
		if (!online || gameOver)
			return;
		NetworkService.GetInstance().Claim("draw");
		// The player's own draw claim passes through ReceiveClaim under their own username, so the
		// game ends once both claims are in, whichever arrives first.
		ReceiveClaim(NetworkService.GetInstance().Username, "draw");
	}

	/// <summary>
	/// Granted only once the opponent's clock has run out.
	/// </summary>
	public void ClaimWin()
	{
		if (!online || gameOver)
			return;
		if (!oppTimedOut)
		{
			// The dialog is hidden first, then given a new title, text and Ok button.
			InfomationDialog.Hide();
			InfomationDialog.SetTitle(Localization.Get("info"));
			InfomationDialog.SetContent(Localization.Get("claimWinRefused"));
			InfomationDialog.AddButton("Ok", InfomationDialog.Hide, false);
			InfomationDialog.Show();
			return;
		}
		NetworkService.GetInstance().Claim("win");
		GameOver(WinnerResult(playerWhite));
	}
}
