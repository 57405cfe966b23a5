/*
 * Marks a square that a selected piece can move to and reports its Index to the parent Board when
 * selected.
 */
using UnityEngine;
using System.Collections;

public class PossibleMovePoint : MonoBehaviour 
{
	private Board board;
	[HideInInspector]
	public int Index;

	// Use this for initialization
	void Start () {
		StartCoroutine(PostStart());
	}
	
	IEnumerator PostStart()
	{
		// The Board is looked up one frame after Start; selections before then are ignored because
		// board is still null.
		yield return 0;
		board = gameObject.transform.parent.GetComponent<Board>();
	}

	private void OnSelect(bool selected)
	{
		if (selected && board != null)
		{
			board.MovePointSelected(Index);
		}
	}
}
