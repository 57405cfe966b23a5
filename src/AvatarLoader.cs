using UnityEngine;

/// <summary>
/// Shows an avatar on the sprite beside it: the player's, the opponent's, or a watched player's.
/// </summary>
public class AvatarLoader : MonoBehaviour
{
	public void SetAvatarFromSetting()
	{
		SetAvatar(Setting.AvatarId);
	}

	public void SetOppAvatar()
	{
		SetAvatar(Setting.CurrentOppAvatarId);
	}

	public void SetAvatarFromUid(string uid)
	{
		SetAvatar(NetworkService.GetInstance().GetAvatarId(uid));
	}

	private void SetAvatar(int id)
	{
		GetComponent<UISprite>().spriteName = "Avatar" + id;
	}
}
