using UnityEngine;
using System.Collections;

/// <summary>
/// The shared message dialog: a title, a text, buttons named by their text, and an optional
/// time-out counted from Show.
/// </summary>
public class InfomationDialog : MonoBehaviour
{
	public UILabel Title;
	public UILabel Content;
	public UIGrid Buttons;
	public GameObject ButtonPrototype;

	private float timeOut;
	private EventDelegate.Callback timeOutCallback;

	public void SetTitle(string title)
	{
		Title.text = title;
	}

	public void SetContent(string content)
	{
		Content.text = content;
	}

	/// <summary>
	/// Buttons hidden by an earlier Hide are used again.
	/// </summary>
	public void AddButton(string text, EventDelegate.Callback callback, bool hideOnClick)
	{
		GameObject button = null;
		for (int i = 0; i < Buttons.transform.childCount && button == null; i++)
		{
			if (!Buttons.transform.GetChild(i).gameObject.activeSelf)
				button = Buttons.transform.GetChild(i).gameObject;
		}
		if (button == null)
		{
			button = (GameObject)Instantiate(ButtonPrototype);
			button.transform.parent = Buttons.transform;
		}
		button.name = text;
		button.SetActive(true);

		UIButton uiButton = button.GetComponent<UIButton>();
		uiButton.onClick.Clear();
		uiButton.onClick.Add(new EventDelegate(callback));
		if (hideOnClick)
			uiButton.onClick.Add(new EventDelegate(Hide));
	}

	public void SetTimeOut(float seconds, EventDelegate.Callback callback)
	{
		timeOut = seconds;
		timeOutCallback = callback;
	}

	public void Show()
	{
		gameObject.SetActive(true);
		Buttons.Reposition();
		if (timeOut > 0)
			StartCoroutine(TimeOut());
	}

	IEnumerator TimeOut()
	{
		yield return new WaitForSeconds(timeOut);
		HideExe(true);
	}

	/// <summary>
	/// Hides the dialog and its buttons and drops the time-out.
	/// </summary>
	public void Hide()
	{
		HideExe(false);
	}

	/// <summary>
	/// With exe, a pending time-out callback runs after the dialog is hidden.
	/// </summary>
	public void HideExe(bool exe)
	{
		EventDelegate.Callback callback = timeOutCallback;
		timeOut = 0;
		timeOutCallback = null;
		gameObject.SetActive(false);
		for (int i = 0; i < Buttons.transform.childCount; i++)
			Buttons.transform.GetChild(i).gameObject.SetActive(false);

		if (exe && callback != null)
			callback();
	}
}
