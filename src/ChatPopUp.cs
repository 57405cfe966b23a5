/*
 * Shows short chat bubbles beside the two player avatars and handles friend requests during an
 * online game. Start registers handlers with the NetworkService singleton. The message handler is
 * added to a list and removed in OnDestroy, while the two friend-request handlers are assigned
 * outright. Accepting a request, or learning that one was accepted, adds the user as a PlayFab
 * friend, and AddFriendCallback then tags that friend with the opponent's avatar id. Each bubble
 * stays up for maxTime seconds after its latest message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

public class ChatPopUp : MonoBehaviour {

	public UILabel LeftChatPopUp;
	public UILabel RightChatPopUp;
	public UISprite AvatarLeft;
	public UISprite AvatarRight;
	public ChatDialog ChatDialog;
	public InfomationDialog InfoDialog;
	public GameOnlineControl OnlineControl;
	/// <summary>
	/// Seconds left before the bubble hides. Zero or less means no countdown coroutine is running.
	/// </summary>
	private int leftShowTime;
	private int rightShowTime;
	private int maxTime = 3;
	/// <summary>
	/// Set in OnDestroy so a PlayFab reply that arrives afterwards is ignored.
	/// </summary>
	private bool destroyed;

	void Start(){
		NetworkService service = NetworkService.GetInstance ();
		service.OnFriendMessages.Add (OnFriendMessage);
		service.OnFriendRequest = OnFriendRequest;
		service.OnFriendRequestAnswer = OnFriendRequestAnswer;
	}

	/// <summary>
	/// Hides any shown dialog first, then offers accept and refuse buttons. Only an accept without
	/// error adds the PlayFab friend.
	/// </summary>
	private void OnFriendRequest(string username){
		InfoDialog.Hide ();
		InfoDialog.SetTitle (Localization.Get("info"));
		InfoDialog.SetContent (
			string.Format(Localization.Get("friendRequest"), username));
		InfoDialog.AddButton ("Ok", delegate {
			NetworkService.GetInstance().FriendRequestAnswer(username, true, delegate (bool err, string msg) {
				if (!err)
					AddPlayfabFriend (username);
			});
			InfoDialog.Hide();
		}, false);
		InfoDialog.AddButton (Localization.Get("cancel"), delegate {
			NetworkService service = NetworkService.GetInstance ();
			service.FriendRequestAnswer(username, false, null);
			InfoDialog.Hide();
		}, false);
		InfoDialog.Show ();
	}

	public void OpenChatDialog(){
		if (PieceDragAndDrop.dragCount == 0 && !ChatDialog.gameObject.activeSelf) {
			NetworkService service = NetworkService.GetInstance ();
			ChatDialog.SenderUsername = service.Username;
			ChatDialog.SetTarget(service.oppName);
			ChatDialog.gameObject.SetActive(true);
			ChatDialog.LoadHistory();
		}
	}

	private void OnFriendRequestAnswer(string username, bool accept){
		InfoDialog.Hide ();
		InfoDialog.SetTitle (Localization.Get("info"));
		InfoDialog.SetContent (Localization.Get(accept ? "friendRequestAccept" : "friendRequestRefuse"));
		InfoDialog.Show ();
		
		if (accept)
			AddPlayfabFriend (username);
	}

	public void AddFriend(string target){
		if (PieceDragAndDrop.dragCount == 0) {
			// A request to one's own username passes null as the target instead.
			if (target == NetworkService.GetInstance().Username)
				target = null;
			NetworkService.GetInstance().FriendRequest(target, delegate (bool err, string msg) {
				InfoDialog.Hide();
				InfoDialog.SetTitle(Localization.Get(err ? "error" : "info"));
				InfoDialog.SetContent(Localization.Get(err ? "friendRequestSendFail" : "friendRequestSendSuccess"));
				InfoDialog.SetTimeOut(5f, null);
				InfoDialog.Show();
			});
		}
	}

	private IEnumerator PostStart(){
		yield return new WaitForSeconds (2f);
		ShowLeftChat ("danh di may, tao doi lau vai roi");
		ShowRightChat ("tao dang nghi, chiu kho doi di");

		yield return new WaitForSeconds (4f);
		ShowLeftChat ("danh nhanh len khong tao quit ne");
		ShowRightChat ("may thich thi cu quit di");

		yield return new WaitForSeconds (2f);
		ShowLeftChat ("ok tao cho");
		ShowRightChat ("the con duoc");
	}

	/// <summary>
	/// Only messages from the current opponent show as a bubble, and not while the chat dialog is
	/// open.
	/// </summary>
	private void OnFriendMessage(string uid, string msg){
		if (uid == NetworkService.GetInstance ().oppName && !ChatDialog.gameObject.activeSelf)
				ShowRightChat (msg);
	}

	/// <summary>
	/// The error callback passes an empty AddFriendResult, whose Created is false, so a failed call
	/// shows the failure dialog.
	/// </summary>
	private void AddPlayfabFriend(string username){
		PlayFabClientAPI.AddFriend (new AddFriendRequest {
			FriendUsername = username
		}, AddFriendCallback, delegate { AddFriendCallback (new AddFriendResult ()); });
	}

	void OnDestroy(){
		destroyed = true;
		NetworkService.GetInstance ().OnFriendMessages.Remove (OnFriendMessage);
	}

	private void AddFriendCallback(AddFriendResult result){
		if (destroyed)
			return;

		if (result.Created) {
			NetworkService.GetInstance().RefreshFriendsCache();
			List<string> avatar = new List<string>();
			avatar.Add("" + Setting.CurrentOppAvatarId);
			// Tags the new friend with the opponent's avatar id, passing no result callbacks.
			PlayFabClientAPI.SetFriendTags(new SetFriendTagsRequest {
				FriendPlayFabId = NetworkService.GetInstance().oppName,
				Tags = avatar
			}, null, null);
			OnlineControl.HideFriendBtnForever();
		}
		else {
			InfoDialog.Hide();
			InfoDialog.SetTitle(Localization.Get(result.Created ? "info" : "error"));
			InfoDialog.SetContent(Localization.Get("friendAddFail"));
			InfoDialog.Show();
		}
	}

	public void ShowLeftChat(string message){
		LeftChatPopUp.gameObject.SetActive (true);
		// Starts a countdown only when none is running. Resetting leftShowTime keeps a running
		// countdown going, so a new message keeps the bubble up for 3 seconds from now.
		if (leftShowTime <= 0)
			StartCoroutine (HideLeftChat ());
		leftShowTime = maxTime;
		LeftChatPopUp.text = message;
		// Places the bubble 80 units right of the left avatar, and the right bubble uses -80.
		LeftChatPopUp.transform.localPosition = AvatarLeft.transform.localPosition + new Vector3 (80, 0, 0);
	}

	public void ShowRightChat(string message){
		RightChatPopUp.gameObject.SetActive (true);
		if (rightShowTime <= 0)
			StartCoroutine (HideRightChat ());
		rightShowTime = maxTime;
		RightChatPopUp.text = message;
		RightChatPopUp.transform.localPosition = AvatarRight.transform.localPosition + new Vector3 (-80, 0, 0);
	}

	/// <summary>
	/// Ticks once per second and hides the bubble when the count reaches zero, which is 3 ticks
	/// after the last ShowLeftChat.
	/// </summary>
	private IEnumerator HideLeftChat(){
		while (true) {
			yield return new WaitForSeconds(1);
			leftShowTime--;
			if (leftShowTime <= 0){
				LeftChatPopUp.gameObject.SetActive(false);
				break;
			}
		}
	}

	private IEnumerator HideRightChat(){
		while (true) {
			yield return new WaitForSeconds(1);
			rightShowTime--;
			if (rightShowTime <= 0){
				RightChatPopUp.gameObject.SetActive(false);
				break;
			}
		}
	}
}
