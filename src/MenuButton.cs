/*
 * Opens and closes a menu with a scale tween between (0,0,1) and (1,1,1). Toggle starts the tween
 * from the current side, and OnTweenEnd must then run to flip show and clear running. ForceHide
 * collapses the menu at once without tweening.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour 
{
	public TweenScale MenuScale;
	public UISprite Bg;
	public UIGrid Grid;
	
	private bool running;
	
	private bool show = false;
	
	// Use this for initialization
	void Start () 
	{
		Bg.transform.localScale = new Vector3(0f, 0f, 1f);
	}
	
	public void OnTweenEnd()
	{
		running = false;
		show = !show;
	}
	
	
	public void Toggle()
	{
		// Ignored while a tween is running or any piece is being dragged.
		if (running || PieceDragAndDrop.dragCount != 0)
		{
			return;
		}
		
		running = true;
		MenuScale.from = show ? new Vector3(1f, 1f, 1f) : new Vector3(0f, 0f, 1f);
		MenuScale.to = show ? new Vector3(0f, 0f, 1f) : new Vector3(1f, 1f, 1f);
		MenuScale.enabled = true;
		MenuScale.ResetToBeginning();
	}
	
	public void ForceHide()
	{
		MenuScale.enabled = false;
		MenuScale.gameObject.transform.localScale = new Vector3(0f, 0f, 1f);
		show = false;
		running = false;
	}
}
