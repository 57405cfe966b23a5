/*
 * Shows the chat with one peer that NetworkService keeps: SetTarget picks the peer, LoadHistory
 * joins that peer's lines, and Send hands the typed text to NetworkService, which records it
 * before the reload.
 */
using UnityEngine;

/// <summary>
/// The chat with one peer: its history, a typed message and Send.
/// </summary>
public class ChatDialog : MonoBehaviour
{
	public UILabel Title;
	public UILabel History;
	public UILabel Input;

	[HideInInspector]
	public string SenderUsername;
	private string target;

	void Awake()
	{
		NetworkService.GetInstance().OnFriendMessages.Add(OnFriendMessage);
	}

	void OnDestroy()
	{
		NetworkService.GetInstance().OnFriendMessages.Remove(OnFriendMessage);
	}

	/// <summary>
	/// Must run before LoadHistory or Send, because a null target makes the history lookup throw.
	/// </summary>
	public void SetTarget(string username)
	{
		target = username;
		Title.text = username;
	}

	public void LoadHistory()
	{
		History.text = string.Join("\n", NetworkService.GetInstance().GetChatHistory(target));
	}

	public void Send()
	{
		if (Input.text.Length == 0)
			return;
		NetworkService.GetInstance().SendChat(target, Input.text);
		Input.text = "";
		LoadHistory();
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	private void OnFriendMessage(string uid, string message)
	{
		// This only redraws the view. NetworkService has already stored the line, so a chat that
		// is not shown picks it up when it is next loaded.
		if (uid == target && gameObject.activeSelf)
			LoadHistory();
	}
}
