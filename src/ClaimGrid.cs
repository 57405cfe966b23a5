/*
 * One frame after start, splits LeftMenu's width into three equal grid cells and sizes the win,
 * draw and lose buttons to match.
 */
using UnityEngine;
using System.Collections;

public class ClaimGrid : MonoBehaviour {

	public UIGrid Grid;
	public UIWidget LeftMenu;
	public ButtonResizer ClaimWin;
	public ButtonResizer ClaimDraw;
	public ButtonResizer ClaimLose;

	void Start(){
		StartCoroutine (PostStart ());
	}

	IEnumerator PostStart(){
		yield return 0;
		float w = LeftMenu.width / 3f;
		Grid.cellWidth = w;
		ClaimWin.SetWidth ((int)w);
		ClaimDraw.SetWidth ((int)w);
		ClaimLose.SetWidth ((int)w);
		Grid.Reposition ();
	}
}
