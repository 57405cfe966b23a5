/*
 * Resizes a button's background sprite, re-anchors it and its label, and refits the sprite's
 * collider one frame after the button is enabled.
 */
using UnityEngine;
using System.Collections;

public class ButtonResizer : MonoBehaviour {

	public UISprite Background;
	public UILabel Label;

	public void SetSize(int w, int h){
				Background.SetDimensions (w, h);
				Background.UpdateAnchors ();
				Label.UpdateAnchors ();
	}

	private void OnEnable(){
		StartCoroutine(UpdateCollider());
	}

	IEnumerator UpdateCollider(){
		yield return 0;
		Background.ResizeCollider ();
	}

	/// <summary>
	/// The width and height setters keep the other dimension at its current value.
	/// </summary>
	public void SetWidth(int w){
		SetSize (w, Background.height);
	}

	public void SetHeight(int h){
		SetSize (Background.width, h);
	}
}
