/*
 * Lets the player choose a promotion piece. Show paints four choice pieces in the mover's colour,
 * and each PromoteTo method passes the choice to the engine. setEngine must be called first, or
 * engine is null.
 */
using UnityEngine;

using Engine = CuckooEngine;

public class PromotePanel : MonoBehaviour 
{
	public Piece Knight;
	public Piece Bishop;
	public Piece Rook;
	public Piece Queen;
	public Board board;
	
	private Engine.ChessController engine;
	
	public void setEngine(Engine.ChessController engine)
	{
		this.engine = engine;
	}
	
	public void Show(bool white)
	{
		gameObject.SetActive(true);
		Knight.SetPieceType(white ? Piece.PieceType.WhiteKnight : Piece.PieceType.BlackKnight);
		Bishop.SetPieceType(white ? Piece.PieceType.WhiteBishop : Piece.PieceType.BlackBishop);
		Rook.SetPieceType(white ? Piece.PieceType.WhiteRook : Piece.PieceType.BlackRook);
		Queen.SetPieceType(white ? Piece.PieceType.WhiteQueen : Piece.PieceType.BlackQueen);
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	public void PromoteToKnight()
	{
		// A non-null engine answer means the promotion was accepted, so the move markers are
		// cleared and the board is told to carry out the move; the panel hides in either case.
		if (engine.reportPromotePiece(Engine.PromoteChoice.Knight) != null)
		{
		    board.ClearPossibleMove();
			board.reportPromoteMove();
		}
		Hide();
	}
	
	public void PromoteToBishop()
	{
		if (engine.reportPromotePiece(Engine.PromoteChoice.Bishop) != null)
		{
		    board.ClearPossibleMove();
			board.reportPromoteMove();
		}
		Hide();
	}
	
	public void PromoteToRook()
	{
		if (engine.reportPromotePiece(Engine.PromoteChoice.Rook) != null)
		{
		    board.ClearPossibleMove();
			board.reportPromoteMove();
		}
		Hide();
	}
	
	public void PromoteToQueen()
	{
		if (engine.reportPromotePiece(Engine.PromoteChoice.Queen) != null)
		{
		    board.ClearPossibleMove();
			board.reportPromoteMove();
		}
		Hide();
	}
}
