using UnityEngine;

/// <summary>
/// The winner's effect on the game-over dialog, in the winner's colour, on its own sprite.
/// </summary>
public class WinEffect : MonoBehaviour
{
	private bool redWin;

	public void SetRedWin(bool red)
	{
		redWin = red;
	}

	public void Start()
	{
		gameObject.SetActive(true);
		GetComponent<UISprite>().spriteName = redWin ? "RedWin" : "BlackWin";
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
