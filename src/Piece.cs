/*
 * Represents one board piece. Its type picks the sprite, Index records its board square, and depth
 * changes raise it while selected or dragged. FromEngineType converts the engine's integer codes
 * to PieceType, and three AudioSources give move, capture and wrong-move sounds. InPool and
 * Dragging are flags that PiecePool and PieceDragAndDrop set.
 */
using UnityEngine;

public class Piece : MonoBehaviour {
	/// <summary>
	/// A resting piece draws at depth 5; Float lifts it to 10 so it draws above resting pieces.
	/// </summary>
	private const int PIECE_DEPTH = 5;
	private const int PIECE_TOP = 10;

	public enum PieceType {
		None = 0,
		WhiteKing,
		WhiteQueen,
		WhiteBishop,
		WhiteRook,
		WhiteKnight,
		WhitePawn,
		BlackKing,
		BlackQueen,
		BlackBishop,
		BlackRook,
		BlackKnight,
		BlackPawn
	}

	public UISprite Sprite;
	private PieceType type;
	
	[HideInInspector]
	public int Index;
	[HideInInspector]
	public bool Dragging;
	[HideInInspector]
	public bool InPool;
	
	public AudioSource CapturedSound;
	public AudioSource MoveSound;
	public AudioSource WrongSound;

	public void SetPieceType(PieceType type)
	{
		// Sprite names equal the enum names, and None clears the sprite; the type is stored even
		// when no case matches.
		switch (type)
		{
		case PieceType.WhiteKing:
			Sprite.spriteName = "WhiteKing";
			break;
		case PieceType.WhiteQueen:
			Sprite.spriteName = "WhiteQueen";
			break;
		case PieceType.WhiteBishop:
			Sprite.spriteName = "WhiteBishop";
			break;
		case PieceType.WhiteRook:
			Sprite.spriteName = "WhiteRook";
			break;
		case PieceType.WhiteKnight:
			Sprite.spriteName = "WhiteKnight";
			break;
		case PieceType.WhitePawn:
			Sprite.spriteName = "WhitePawn";
			break;
		case PieceType.BlackKing:
			Sprite.spriteName = "BlackKing";
			break;
		case PieceType.BlackQueen:
			Sprite.spriteName = "BlackQueen";
			break;
		case PieceType.BlackBishop:
			Sprite.spriteName = "BlackBishop";
			break;
		case PieceType.BlackRook:
			Sprite.spriteName = "BlackRook";
			break;
		case PieceType.BlackKnight:
			Sprite.spriteName = "BlackKnight";
			break;
		case PieceType.BlackPawn:
			Sprite.spriteName = "BlackPawn";
			break;
		case PieceType.None:
			Sprite.spriteName = string.Empty;
			break;
		}
		
		this.type = type;
	}
	
	public PieceType GetPieceType()
	{
		return type;
	}
	
	public static PieceType FromEngineType(int type)
	{
		// The engine's order differs from PieceType for the minor pieces (3 is rook, 4 bishop, 5
		// knight), so a plain cast would mismatch; e.g. 9 gives BlackRook, although (PieceType)9
		// is BlackBishop.
		if (type == 0)
		
		{
			return PieceType.None;
		}
		if (type == 1)
		{
			return PieceType.WhiteKing;
		}
		if (type == 2)
		{
			return PieceType.WhiteQueen;
		}
		if (type == 4)
		{
			return PieceType.WhiteBishop;
		}
		if (type == 5)
		{
			return PieceType.WhiteKnight;
		}
		if (type == 3)
		{
			return PieceType.WhiteRook;
		}
		if (type == 6)
		{
			return PieceType.WhitePawn;
		}
		if (type == 7)
		{
			return PieceType.BlackKing;
		}
		if (type == 8)
		{
			return PieceType.BlackQueen;
		}
		if (type == 10)
		{
			return PieceType.BlackBishop;
		}
		if (type == 11)
		{
			return PieceType.BlackKnight;
		}
		if (type == 9)
		{
			return PieceType.BlackRook;
		}
		if (type == 12)
		{
			return PieceType.BlackPawn;
		}
		// Any code outside 0 to 12 throws.
		throw new UnityException("Unknown piece type " + type);
	}
	
	public void PlayCapturedSound()
	{
		CapturedSound.Play();
	}
	
	public void PlayMoveSound()
	{
		MoveSound.Play();
	}
	
	public void PlayWrongSound()
	{
		WrongSound.Play();
	}

	/**
	 * Check if this piece is a white piece
	 */
	public bool IsRedPiece()
	{
		// Relies on the white members being numbered 1 to 6 in a row; None belongs to neither
		// colour.
		return type >= PieceType.WhiteKing && type <= PieceType.WhitePawn;
	}
	
	/**
	 * Check if this piece is a black piece
	 */
	public bool IsBlackPiece()
	{
		// Relies on the black members being numbered 7 to 12 in a row.
		return type >= PieceType.BlackKing && type <= PieceType.BlackPawn;
	}
	
	/**
	 * Set the position (anchored at bottom left of the board)
	 * and the position index on the board
	 */
	public void SetPositionIndex(Vector3 localPos, int index)
	{
		// Position and Index are set together so the sprite and the recorded square stay in step.
		gameObject.transform.localPosition = localPos;
		this.Index = index;
	}
	
	/**
	 * Highlight this piece (usually when the piece is selected)
	 */
	public void Float()
	{
		Sprite.depth = PIECE_TOP;
	}
	
	/**
	 * Undo highlight this piece
	 */
	public void UnFloat()
	{
		Sprite.depth = Piece.PIECE_DEPTH;
	}
}
