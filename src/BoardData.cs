/*
 * Keeps the 8x8 grid of piece objects for a board view and maps between cell indices and local
 * positions. The constructor measures the grid from four corner markers, and UpdateSize rescales
 * it later. Pieces come from and go back to a PiecePool. SetBoard and CreatePieceIfNotExist place
 * pieces, while MovePiece and UndoMovePiece tween them and update boardPieces only when the tween
 * finishes, so the array lags behind any running animation.
 */
using UnityEngine;

public class BoardData {
	public const int NUMBER_OF_COLUMN = 8;
	public const int NUMBER_OF_ROW = 8;
	public const int NUMBER_OF_CELL = 64;
	
	/// <summary>
	/// Local position of the TopLeft marker. Together with width and height it frames the grid, and
	/// UpdateSize multiplies all four.
	/// </summary>
	private float x;
	private float y;
	private float width;
	private float height;
	private float cellWidth;
	private float cellHeight;
	/// <summary>
	/// Indexed by column + row * 8, and a null entry is an empty cell. GetBoardPieces returns this
	/// same array.
	/// </summary>
	private Piece[] boardPieces;
	private GameObject boardObject;
	/// <summary>
	/// Distance that gets the full move duration in GetDuration. It is 2.5 cell heights, taken as
	/// absolute because cellHeight can be negative.
	/// </summary>
	private float maxAnimationLength;
	private PiecePool piecePool;

	public BoardData(Transform TopLeft, Transform TopRight, 
		Transform BottomLeft, Transform BottomRight, GameObject piecePrototype){
		// The corners' parent is the board, and created pieces are parented to it and take its
		// layer.
		boardObject = TopLeft.transform.parent.gameObject;

		x = TopLeft.localPosition.x;
		y = TopLeft.localPosition.y;
		// If BottomRight lies below TopLeft, height and so cellHeight come out negative, and the
		// position formulas work with either sign.
		width = TopRight.localPosition.x - x;
		height = BottomRight.localPosition.y - y;

		cellWidth = width / NUMBER_OF_COLUMN;
		cellHeight = height / NUMBER_OF_ROW;
		maxAnimationLength = Mathf.Abs(cellHeight) * 2.5f;

		boardPieces = new Piece[NUMBER_OF_CELL];
		piecePool = new PiecePool(piecePrototype);

		// The corner markers only serve for measuring and are hidden once read.
		TopLeft.gameObject.SetActive (false);
		TopRight.gameObject.SetActive (false);
		BottomLeft.gameObject.SetActive (false);
		BottomRight.gameObject.SetActive (false);
	}

	/// <summary>
	/// Scales the stored frame by ratio, then recomputes the derived sizes and rescales pooled
	/// pieces. For example, 0.5 turns an 8-unit width into 4 and each cell into 0.5.
	/// </summary>
	public void UpdateSize(float ratio){
		x *= ratio;
		y *= ratio;
		width *= ratio;
		height *= ratio;
		cellWidth = width / NUMBER_OF_COLUMN;
		cellHeight = height / NUMBER_OF_ROW;
		maxAnimationLength = Mathf.Abs(cellHeight) * 2.5f;
		piecePool.UpdateSize (ratio);
	}

	public Vector3 GetPositionFromXY(int x, int y){
		return GetPositionFromIndex (x + y * NUMBER_OF_COLUMN);
	}

	/// <summary>
	/// Returns the cell centre. With x = 0 and width = 8 (cellWidth 1), index 10 is column 2, row
	/// 1, so positionX = 2 + 0 + 0.5 = 2.5. Rows are counted from y + height, which is the bottom
	/// edge when height is negative.
	/// </summary>
	public Vector3 GetPositionFromIndex(int index){
		float positionX = (index % NUMBER_OF_COLUMN) * cellWidth + x + cellWidth / 2;
		float positionY =  y + height - (index / NUMBER_OF_COLUMN) * cellHeight - cellHeight / 2;
		return new Vector3 (positionX, positionY, 0);
	}

	/// <summary>
	/// Inverse of GetPositionFromIndex for a piece's current local position. The int cast truncates
	/// toward zero, so a quotient between -1 and 0 still yields column or row 0.
	/// </summary>
	public int GetIndexFromPosition(Piece p){
		Vector3 pos = p.gameObject.transform.localPosition;
		int indexX = (int)((pos.x - x) / cellWidth);
		int indexY = (int)((y + height - pos.y) / cellHeight);
		return indexY * NUMBER_OF_COLUMN + indexX;
	}

	public int GetIndexX(int index){
		return index % NUMBER_OF_COLUMN;
	}

	public int GetIndexY(int index){
		return index / NUMBER_OF_COLUMN;
	}

	public int GetIndex(int indexX, int indexY){
		return indexY * NUMBER_OF_COLUMN + indexX;
	}

	/// <summary>
	/// Uses the same truncation as GetIndexFromPosition and checks each axis against the grid size.
	/// </summary>
	public bool IsOutSideBoard(Piece p){
		Vector3 pos = p.gameObject.transform.localPosition;
		int indexX = (int)((pos.x - x) / cellWidth);

		if (indexX < 0 || indexX >= NUMBER_OF_COLUMN) return true;

		int indexY = (int)((y + height - pos.y) / cellHeight);
		if (indexY < 0 || indexY >= NUMBER_OF_ROW) return true;

		return false;
	}

	public Piece[] GetBoardPieces(){
		return boardPieces;
	}

	/// <summary>
	/// Returns every piece to the pool and empties each cell.
	/// </summary>
	public void ClearBoard(){
		Debug.Log ("Clear board");
		for (int i = 0; i < boardPieces.Length; i++) {
			if (boardPieces[i] != null){
				piecePool.Free(boardPieces[i]);
				boardPieces[i] = null;
			}
		}
	}

	public Piece CreatePieceIfNotExist(int x, int y, int piece, bool animation){
		int id = x + y * NUMBER_OF_COLUMN;
		return CreatePieceIfNotExist (id, piece, animation);
	}

	/// <summary>
	/// Returns a piece only when one was created. An occupied cell just takes the new type and also
	/// returns null.
	/// </summary>
	public Piece CreatePieceIfNotExist(int id, int piece, bool animation){
		Piece.PieceType type = Piece.FromEngineType (piece);
		
		// Khong tao quan trong
		if (type == Piece.PieceType.None)
				return null;

		if (boardPieces [id] != null) {
			boardPieces [id].SetPieceType (type);
			return null;
		}
		
		// A pooled object gets its parent, layer, position, scale, rotation and drag state set
		// before use.
		GameObject clone = piecePool.Obtain();
		boardPieces [id] = clone.GetComponent<Piece>();
		boardPieces [id].SetPieceType (type);
		boardPieces [id].Index = id;
		
		clone.transform.parent = boardObject.transform;
		clone.gameObject.layer = boardObject.layer;
		
		if (animation){
			// Random.Range with ints excludes the upper bound, so the start cell is 0 to 63. A
			// roll equal to id is re-rolled once, and the second roll can still equal id.
			int randomIndex = Random.Range(0, NUMBER_OF_CELL);
			if (randomIndex == id) randomIndex = Random.Range(0, NUMBER_OF_CELL);
			
			clone.transform.localPosition = GetPositionFromIndex(randomIndex);
			
			Vector3 targetPosition = GetPositionFromIndex(id);
			
			float duration = Setting.FastPieceAnimation ? 0.05f : 0.5f;
			TweenPosition tp = TweenPosition.Begin(clone.gameObject, duration, targetPosition, false);
			// Clears callbacks the pooled object may still carry from an earlier move tween.
			tp.onFinished.Clear();
			
			clone.transform.localScale = Vector3.one;
			clone.transform.localRotation = Quaternion.identity;
			clone.GetComponent<PieceDragAndDrop>().Init();
		}
		else {
			clone.transform.localPosition = GetPositionFromIndex(id);
			
			clone.transform.localScale = Vector3.one;
			clone.transform.localRotation = Quaternion.identity;
			clone.GetComponent<PieceDragAndDrop>().Init();
		}
		
		return boardPieces [id];
	}

	/// <summary>
	/// Starts a tween from cell fid to tid. The array update, any capture at tid and the promotion
	/// are applied only in the finish callback. Always returns null, and an empty fid only logs.
	/// </summary>
	public Piece MovePiece(int fid, int tid, int promoteTo){
		Debug.Log("Move piece " + fid + " " + tid);
		// Uses Unity's object bool check, which is false for null or destroyed pieces.
		if (boardPieces [fid]) {
			Piece p = boardPieces[fid];
			Vector3 targetPosition = GetPositionFromIndex(tid);
			TweenPosition tp = TweenPosition.Begin (p.gameObject, GetDuration(p.gameObject.transform.localPosition, targetPosition), targetPosition,
		        false);
			p.Float();
			p.PlayMoveSound();
			tp.SetOnFinished (delegate () {
				// The target is read at finish time, so whatever occupies tid then is freed.
				Piece target = boardPieces[tid];
				if (target != null){
					p.PlayCapturedSound();
					Debug.Log("Free piece " + fid + " " + tid);
					piecePool.Free(target);
					boardPieces[tid] = null;
				}
				
				boardPieces[tid] = p;
				boardPieces[fid] = null;
				p.SetPositionIndex (GetPositionFromIndex(tid), tid);
				p.UnFloat();					
				// Disables the tween and drops this callback so a reused piece does not run it
				// again.
				tp.enabled = false;
				tp.onFinished.Clear();

				// Update piece type cause of promote
				// Promote to none means that keep old piece type
				Piece.PieceType type = Piece.FromEngineType(promoteTo);
				if (type != Piece.PieceType.None)
					p.SetPieceType(type);
			});
		}
		else {
			Debug.Log("Target piece not exist at " + fid + " " + tid);
		}
		return null;
	}

	public Piece MovePiece(int fx, int fy, int tx, int ty, int promoteTo){
		int fid = fx + fy * NUMBER_OF_COLUMN;
		int tid = tx + ty * NUMBER_OF_COLUMN;

		return MovePiece (fid, tid, promoteTo);
	}

	/// <summary>
	/// Moves the piece at fid to tid. When type is a nonzero engine code, it also recreates a piece
	/// of that type at fid right away, which enters boardPieces only when the tween finishes.
	/// Returns that piece, or null when none is made or fid is empty.
	/// </summary>
	public Piece UndoMovePiece(int fx, int fy, int tx, int ty, int type){
		int fid = fx + fy * NUMBER_OF_COLUMN;
		int tid = tx + ty * NUMBER_OF_COLUMN;
		
		if (boardPieces [fid]) {
			Piece p = boardPieces[fid];
			Vector3 targetPosition = GetPositionFromIndex(tid);
			TweenPosition tp = TweenPosition.Begin (p.gameObject, GetDuration(p.gameObject.transform.localPosition, targetPosition), targetPosition,
			                                        false);
			p.Float();
			p.PlayMoveSound();
			Piece capturedPiece = null;

			if (type != 0){
				GameObject clone = piecePool.Obtain();

				clone.transform.parent = boardObject.transform;
				clone.layer = boardObject.layer;

				clone.transform.localPosition = GetPositionFromIndex(fid);
				
				clone.transform.localScale = Vector3.one;
				clone.transform.localRotation = Quaternion.identity;
				clone.GetComponent<PieceDragAndDrop>().Init();
				capturedPiece = clone.GetComponent<Piece>();
				capturedPiece.SetPieceType(Piece.FromEngineType(type));
				capturedPiece.Index = fid;
			}

			tp.SetOnFinished (delegate () {
				if (boardPieces[tid] != null){
					piecePool.Free(boardPieces[tid]);
					boardPieces[tid] = null;
				}

				boardPieces[tid] = p;
				// fid becomes empty again when no piece was recreated.
				boardPieces[fid] = capturedPiece;

				p.SetPositionIndex (GetPositionFromIndex(tid), tid);
				p.UnFloat();
				
				tp.enabled = false;
				tp.onFinished.Clear();
			});

			return capturedPiece;
		}

		return null;
	}

	// Duration based on distance of two positions
	public float GetDuration(Vector3 currentPos, Vector3 targetPos){
		// With cellHeight 1, maxAnimationLength is 2.5, so a one-cell move takes 0.5 * 1 / 2.5 =
		// 0.2 s. Anything past 2.5 units takes the full 0.5 s, and fast mode always uses 0.05 s.
		float distance = Vector3.Distance (currentPos, targetPos);
		if (distance > maxAnimationLength)
			return Setting.FastPieceAnimation ? 0.05f : 0.5f;
		
		if (Setting.FastPieceAnimation)
						return 0.05f;

		// Smaller distance, less time
		return 0.5f * distance / maxAnimationLength;
	}

	/// <summary>
	/// Clearing first means each nonempty code creates a fresh piece. Entry i goes to cell i, so
	/// board may hold at most 64 entries.
	/// </summary>
	public void SetBoard(int[] board, bool animation){
		ClearBoard ();
		
		for (int i =0 ;i< board.Length; ++i) {
			CreatePieceIfNotExist (i, board[i], animation);
		}
	}
}
