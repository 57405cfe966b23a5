/*
 * Lets a piece be clicked or dragged on the board and reports each action to Board. The static
 * dragCount is shared by every piece, so only one drag runs at a time; a second drag is cancelled
 * and its piece put back.
 */
using UnityEngine;

public class PieceDragAndDrop : UIDragDropItem 
{
	[HideInInspector]
	public Piece piece;
	[HideInInspector]
	public Board board;
	
	/// <summary>
	/// Shared across all pieces; Init resets it to 0.
	/// </summary>
	public static int dragCount = 0;

	private bool cancel = false;
	
	/// <summary>
	/// Must run before any click or drag: it finds the Piece on this object and the Board on its
	/// parent when they are not assigned.
	/// </summary>
	public void Init () 
	{
		if (piece == null)
			piece = gameObject.GetComponent<Piece>();
		
		if (board == null)
		{
			board = piece.gameObject.transform.parent.GetComponent<Board>();
		}
		
		dragCount = 0;
	}
	
	private void OnClick()
	{
		board.PieceSelected(piece);
	}
	
	protected override void OnDragStart()
	{
		// A drag begins only if the board allows this piece and no other drag is active, and the
		// piece is selected first.
		if (board.CanDragPiece(piece) && dragCount == 0)
		{
			board.PieceSelected(piece);
			base.OnDragStart();
		}
	}
	
	protected override void OnDragDropStart()
	{
		if (dragCount == 0)
		{
			dragCount++;
			piece.Float();
			piece.Dragging = true;
			base.OnDragDropStart();
		}
		else if (dragCount != 0)
		{
			cancel = true;
			base.StopDragging(piece.gameObject);
			board.PieceReposition(piece);
		}
	}
	
	protected override void OnDragDropMove( Vector2 delta )
	{
		// The delta is negated while board.Flip is set.
		if (board.Flip)
			mTrans.localPosition -= (Vector3)delta;
		else
			mTrans.localPosition += (Vector3)delta;
	}
	
	protected override void OnDragDropRelease(GameObject surface)
	{
		// Every tag ends in the same PieceRelease call, and so does a release over nothing.
		if (!cancel)
		{
			bool didReport = false;
			
			if (surface != null && surface.tag == "MovePoint")
			{
				didReport = true;
				board.PieceRelease(piece);
			}
			
			if (!didReport && surface != null && surface.tag == "Board")
			{
				didReport = true;
				board.PieceRelease(piece);
			}
			
			if (!didReport && surface != null && surface.tag == "Piece")
			{
				didReport = true;
				board.PieceRelease(piece);
			}
			
			if (!didReport)
			{
				board.PieceRelease(piece);
			}
			
			// Only drags that were not cancelled counted themselves in, so only they count
			// themselves out.
			--dragCount;
		}

		// Runs for cancelled drags too, so the piece always ends unfloated and not dragging.
		cancel = false;
		piece.UnFloat();
		piece.Dragging = false;
		base.OnDragDropRelease(surface);
	}
}
