using UnityEngine;
using System.Collections;

/// <summary>
/// Shown while the game waits on a service; it hides itself after the given time.
/// </summary>
public class BusyDialog : MonoBehaviour
{
	private Coroutine timeOut;

	public void Show(float seconds)
	{
		gameObject.SetActive(true);
		timeOut = StartCoroutine(HideAfter(seconds));
	}

	IEnumerator HideAfter(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		Hide();
	}

	public void Hide()
	{
		if (timeOut != null)
			StopCoroutine(timeOut);
		gameObject.SetActive(false);
	}
}
