/*
 * Receives game-screen button actions and forwards them to the Board. Each action is ignored while
 * PieceDragAndDrop.dragCount is nonzero, so nothing changes during a drag. It also opens the chat
 * and quit dialogs and handles display flips. The whole board turns 180 degrees around z, or only
 * the red or black pieces turn, and each flag is mirrored into Board.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab.ClientModels;

public class GameContainer : MonoBehaviour {

	#region Dialog Boolean
	[HideInInspector]
	public readonly bool TRUE = true;
	[HideInInspector]
	public readonly bool FALSE = false;
	#endregion

	public InfomationDialog InfoDialog;
	public ChatDialog ChatDialog;
	public Board board;
	private Transform boardTransform;
	/// <summary>
	/// Reused buffer for GetComponentsInChildren, cleared before each fill.
	/// </summary>
	private List<Piece> allPieces;
	/// <summary>
	/// Current flip states. The Rotate methods toggle them, and the Flip methods copy them into
	/// Board's matching flags.
	/// </summary>
	private bool boardFlip;
	private bool redFlip;
	private bool blackFlip;

	void Start(){
		allPieces = new List<Piece> (32);

		boardTransform = board.gameObject.transform;
	}

	public void ToMenuForce(){
		Application.LoadLevel ("Menu");
	}

	/// <summary>
	/// Asks for confirmation before leaving. Ok loads the Menu scene and cancel just hides the
	/// dialog.
	/// </summary>
	public void ToMenu() {
		InfoDialog.HideExe (false);
		InfoDialog.SetTitle (Localization.Get("quitGame"));
		InfoDialog.SetContent (Localization.Get("quitGameMsg"));
		InfoDialog.AddButton ("Ok", ToMenuForce, false);
		InfoDialog.AddButton (Localization.Get("cancel"), InfoDialog.Hide, false);
		InfoDialog.Show ();
	}

	public void Undo(){
		if (PieceDragAndDrop.dragCount == 0) {
			board.Undo ();
		}
	}

	public void Redo(){
		if (PieceDragAndDrop.dragCount == 0) {
			board.Redo();
		}
	}
	
	public void ClaimWin(){
		if (PieceDragAndDrop.dragCount == 0) {
			board.ClaimWin ();
		}
	}

	public void ClaimDraw(){
		if (PieceDragAndDrop.dragCount == 0) {
			board.ClaimDraw ();
		}
	}

	public void ClaimLose(){
		if (PieceDragAndDrop.dragCount == 0) {
			board.ClaimLose ();
		}
	}

	/// <summary>
	/// Online games open the chat instead of calling board.ReMatch.
	/// </summary>
	public void ReMatch(){
		if (PieceDragAndDrop.dragCount == 0) {
			if (board.IsOnline()) {
				OpenChat();
			} 
			else
				board.ReMatch ();
		}
	}

	public void OpenChat(){
		if (PieceDragAndDrop.dragCount == 0 && ! ChatDialog.gameObject.activeSelf) {
			ChatDialog.SenderUsername = NetworkService.GetInstance().Username;
			ChatDialog.SetTarget(NetworkService.GetInstance().oppName);
			ChatDialog.gameObject.SetActive(true);
			ChatDialog.LoadHistory();
		}
	}

	public void RotateBoard(){
		if (PieceDragAndDrop.dragCount == 0) {
			FlipBoard(!boardFlip);
		}
	}

	public void RotateRed(){
		if (PieceDragAndDrop.dragCount == 0) {
			FlipRed(!redFlip);
		}
	}
	public void RotateBlack(){
		if (PieceDragAndDrop.dragCount == 0) {
			FlipBlack(!blackFlip);
		}
	}

	public void FlipBoard(bool flip){
		if (PieceDragAndDrop.dragCount == 0) {
			boardFlip = flip;
			board.Flip = flip;
			
			if (flip) {
				boardTransform.localRotation = Quaternion.Euler(0, 0, 180);
			}
			else {
				boardTransform.localRotation = Quaternion.Euler(0, 0, 0);
			}
		}
	}

	public void FlipRed(bool flip){
		if (PieceDragAndDrop.dragCount == 0) {
			allPieces.Clear ();
			// Collects the pieces under the board at call time, so pieces created later are not
			// rotated by this call.
			board.transform.GetComponentsInChildren<Piece> (allPieces);
			redFlip = flip;
			board.RedFlip = flip;
			for (int i = 0, count = allPieces.Count; i < count; i++){
				Piece p = allPieces[i];
				if (p.IsRedPiece()){
					if (flip) {
						p.transform.localRotation = Quaternion.Euler(0, 0, 180);
					}
					else {
						p.transform.localRotation = Quaternion.Euler(0, 0, 0);
					}
				}
			}
		}
	}

	public void FlipBlack(bool flip){
		if (PieceDragAndDrop.dragCount == 0) {
			allPieces.Clear ();
			board.transform.GetComponentsInChildren<Piece> (allPieces);
			blackFlip = flip;
			board.BlackFlip = flip;
			for (int i = 0, count = allPieces.Count; i < count; i++){
				Piece p = allPieces[i];
				if (p.IsBlackPiece()){
					if (flip) {
						p.transform.localRotation = Quaternion.Euler(0, 0, 180);
					}
					else {
						p.transform.localRotation = Quaternion.Euler(0, 0, 0);
					}
				}
			}
		}
	}
}
