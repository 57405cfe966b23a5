/*
 * Switches the in-game screen between an offline layout and an online one, shares a board
 * screenshot to Facebook, shows a challenge move counter and decides when the add-friend buttons
 * appear. SetOnline and SetOffline flip the shared online flag and act only when it changes, so
 * repeated calls do nothing; Awake calls SetOffline while the flag still starts true. Sharing runs
 * TakeAndShareScreenShot, then an optional Facebook login whose callback re-enters it, then the
 * PostTakeScreenShot coroutine and finally postPicCallback, which clears sharingPicture.
 * TestShowFriendBtn reads the friend cache into leftFriended and rightFriended, which
 * HideFriendBtnForever can pin to true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab;

public class GameOnlineControl : MonoBehaviour
{
	public UILabel NewGameBtn;

	public GameObject UndoBtn;
	public GameObject RedoBtn;
	
	public GameObject ClaimWinBtn;
	public GameObject ClaimDrawBtn;
	public GameObject ClaimLoseBtn;
	
	public UIGrid TopGrid;
	
	public MenuButton OnlineMenu;
	
	public GameObject OnlineStuffLeft;
	public GameObject OnlineStuffRight;
	
	public GameObject FriendBtnLeft;
	public GameObject FriendBtnRight;
	public GameObject ChatBtnLeft;
	public GameObject ChatBtnRight;
	
	public GameObject ChallengePanelInfo;
	public GameObject ShareFb;
	
	public UILabel ChallengeInfoLb;
	
	public BusyDialog BusyDialog;
	public InfomationDialog InfoDialog;

	/// <summary>
	/// Starts true so the SetOffline call in Awake passes its guard and lays out the offline screen
	/// at startup.
	/// </summary>
	private bool online = true;

	private bool leftFriended;
	private bool rightFriended;

	public AvatarLoader leftAvatar;
	public AvatarLoader rightAvatar;
	
	public GameObject FbShareBtn;

	/// <summary>
	/// Holds -1 after a failed challenge and otherwise the count last passed to
	/// SetNumberOfTurnToWin; it is 0 until that method is first called.
	/// </summary>
	private int challengeMoveLeft;
	
	void Awake()
	{
		SetOffline();
	}
	
	void Start()
	{
		// The share button appears only when more than 12 hours have passed since
		// OnlineControl.publishDate, and this is checked once, at Start.
		if ((System.DateTime.Now - OnlineControl.publishDate).TotalHours > 12)
		{
			FbShareBtn.SetActive(true);
		}
		else
		{
			FbShareBtn.SetActive(false);
		}
	}
	
	public void SetOnline()
	{
		if (!online)
		{
			online = true;

			// Viewers get no menu, chat or new-game button; a player keeps the menu active but
			// collapsed, and the new-game label is reused as chat.
			if (Setting.IsViewer)
			{
				OnlineMenu.ForceHide();
				OnlineMenu.gameObject.SetActive(false);
				ChatBtnLeft.SetActive(false);
				ChatBtnRight.SetActive(false);
				Debug.Log("Set viewer");
				NewGameBtn.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				OnlineMenu.ForceHide();
				OnlineMenu.gameObject.SetActive(true);
				ChatBtnLeft.SetActive(true);
				ChatBtnRight.SetActive(true);
				Debug.Log("Set chat");
				NewGameBtn.text = Localization.Get("chat");
			}

			// Undo and redo are off in every online game, for players and viewers alike.
			UndoBtn.SetActive(false);
			RedoBtn.SetActive(false);

			// Repositions after the buttons' active states change so the grid lays them out again.
			TopGrid.Reposition();
			
			// Viewer avatars come from the watched players' uid1 and uid2 entries in
			// Setting.ViewerData rather than from local settings.
			if (Setting.IsViewer)
			{
				leftAvatar.SetAvatarFromUid((string)Setting.ViewerData["uid1"]);
				rightAvatar.SetAvatarFromUid((string)Setting.ViewerData["uid2"]);
			}
			else
			{
				leftAvatar.SetAvatarFromSetting();
				rightAvatar.SetOppAvatar();
			}
			
			OnlineStuffLeft.SetActive(true);
			OnlineStuffRight.SetActive(true);
			
			ChallengePanelInfo.SetActive(false);
		}
	}
	
	public void SetOffline()
	{
		if (online)
		{
			online = false;
			
			NewGameBtn.text = Localization.Get("newMatch");

			// Challenge games offer no undo or redo and show the challenge panel instead; other
			// offline games show undo and redo and hide the panel.
			if (Setting.IsChallenge)
			{
				UndoBtn.SetActive(false);
				RedoBtn.SetActive(false);
				ChallengePanelInfo.SetActive(true);
			}
			else
			{
				UndoBtn.SetActive(true);
				RedoBtn.SetActive(true);
				ChallengePanelInfo.SetActive(false);
			}
			
			// ForceHide collapses the menu and clears its tween state before deactivation, so a
			// later SetOnline finds it closed with no tween pending.
			OnlineMenu.ForceHide();
			OnlineMenu.gameObject.SetActive(false);
			
			OnlineStuffLeft.SetActive(false);
			OnlineStuffRight.SetActive(false);
			
			TopGrid.Reposition();
			
			leftAvatar.SetAvatarFromSetting();
			rightAvatar.SetAvatarFromSetting();
		}
	}
	
	/// <summary>
	/// Set by PostTakeScreenShot and cleared by postPicCallback; while it is true,
	/// TakeAndShareScreenShot returns at once, so only one upload is in flight.
	/// </summary>
	private bool sharingPicture;
	
	IEnumerator PostTakeScreenShot()
	{
		sharingPicture = true;
		
		// Waits one frame and then for the end of the next render so ReadPixels copies a finished
		// frame from the screen.
		yield return 0;
		
		yield return new WaitForEndOfFrame();
				
		int width = Screen.width;
		int height = Screen.height;
		// Captures the whole screen as RGB24 without mipmaps; the texture is destroyed right after
		// PNG encoding because only the bytes are uploaded.
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		
		byte[] screenshot = tex.EncodeToPNG();
		Destroy(tex);
		WWWForm wwwForm = new WWWForm();
		// Time.time keeps successive file names apart within one run.
		string picName = "Board_" + Time.time + ".png";
		wwwForm.AddBinaryData("image", screenshot, picName);
		
		InfoDialog.Hide();
		InfoDialog.SetTitle(Localization.Get("info"));
		InfoDialog.SetContent(Localization.Get("fbSharing"));
		InfoDialog.Show();

		// The upload is asynchronous; the "sharing" dialog stays up until postPicCallback replaces
		// it.
		FB.API("me/photos", Facebook.HttpMethod.POST, postPicCallback, wwwForm);
	}
	
	public void TakeAndShareScreenShot()
	{
		if (sharingPicture)
		{
			return;
		}
		
		// Screenshot sharing is offered only on mobile platforms; elsewhere the failure message is
		// shown and nothing is captured.
		if (!Application.isMobilePlatform)
		{
			InfoDialog.Hide();
			InfoDialog.SetTitle(Localization.Get("error"));
			InfoDialog.SetContent(Localization.Get("fbShareSSFail"));
			InfoDialog.Show();
			return;
		}
		
		// When not logged in, the busy dialog covers the login, and LoginCallback calls this
		// method again so a successful login goes on to the capture.
		OnlineControl.InitFB();
		if (FB.IsLoggedIn)
		{
			BusyDialog.Hide();
			StartCoroutine(PostTakeScreenShot());
		}
		else
		{
			BusyDialog.Show(60);
			FB.Login("email,publish_actions", LoginCallback);
		}
	}
	
	void LoginCallback(FBResult result)
	{
		if (FB.IsLoggedIn)
		{
			var request = new LinkFacebookAccountRequest();
			request.AccessToken = FB.AccessToken;
			// Links the Facebook token to the PlayFab account; the error callback is empty and the
			// call is not awaited, so sharing continues whatever the link result.
			PlayFabClientAPI.LinkFacebookAccount(request, null, delegate(PlayFabError err)
			{
				
			});
			
			// Re-entering now sees FB.IsLoggedIn and starts the capture coroutine; a failed or
			// cancelled login only hides the busy dialog.
			TakeAndShareScreenShot();
		}
		
		BusyDialog.Hide();
	}
	
	void postPicCallback(FBResult result)
	{
		BusyDialog.Hide();
		
		// A null result counts as failure; any non-null result reports success.
		if (result != null)
		{
			InfoDialog.Hide();
			InfoDialog.SetTitle(Localization.Get("info"));
			InfoDialog.SetContent(Localization.Get("fbShareSS"));
			InfoDialog.Show();
		}
		else
		{
			InfoDialog.Hide();
			InfoDialog.SetTitle(Localization.Get("error"));
			InfoDialog.SetContent(Localization.Get("fbShareSSFail"));
			InfoDialog.Show();
		}
		
		// Cleared on both outcomes so another share can start.
		sharingPicture = false;
	}

	public int GetChallengeMoveLeft()
	{
		return challengeMoveLeft;
	}
	
	public void SetNumberOfTurnToWin(int n)
	{
		// A negative n marks the challenge failed and stores -1; for example, n = 3 fills
		// prefInfo's placeholder with 3 and stores 3.
		if (n < 0)
		{
			ChallengeInfoLb.text = Localization.Get("challengeFail");
			challengeMoveLeft = -1;
		}
		else
		{
			ChallengeInfoLb.text = string.Format(Localization.Get("prefInfo"), n);
			challengeMoveLeft = n;
		}
	}

	public void RefreshAvatarInViewMode()
	{
		leftAvatar.SetAvatarFromUid((string)Setting.ViewerData["uid1"]);
		rightAvatar.SetAvatarFromUid((string)Setting.ViewerData["uid2"]);
	}
	
	/// <summary>
	/// Viewers never get the claim menu; for players it is collapsed first and then shown or
	/// hidden.
	/// </summary>
	public void SetEnableClaim(bool enable)
	{
		if (Setting.IsViewer)
			return;

		OnlineMenu.ForceHide();
		OnlineMenu.gameObject.SetActive(enable);
	}
	
	public void HideLeftFriendBtn()
	{
		FriendBtnLeft.SetActive(false);
	}
	
	public void HideRightFriendBtn()
	{
		FriendBtnRight.SetActive(false);
	}
	
	/// <summary>
	/// Pinning both flags makes TestShowFriendBtn return early from now on, so the buttons stay
	/// hidden.
	/// </summary>
	public void HideFriendBtnForever()
	{
		leftFriended = true;
		rightFriended = true;
		
		HideLeftFriendBtn();
		HideRightFriendBtn();
	}
	
	public void TestShowFriendBtn()
	{
		// Runs only online, and stops once both sides are known friends.
		if (!online)
		{
			return;
		}
		
		if (leftFriended && rightFriended)
			return;
		
		// A viewer always rechecks both watched players: the flags are cleared and both buttons
		// hidden, which also forces the cache lookup below.
		if (Setting.IsViewer)
		{
			leftFriended = false;
			rightFriended = false;
			FriendBtnLeft.SetActive(false);
			FriendBtnRight.SetActive(false);
		}
		
		// The cache is consulted only while at least one button is hidden; with both showing,
		// nothing changes.
		if (!FriendBtnLeft.activeSelf || !FriendBtnRight.activeSelf)
		{
			NetworkService ns = NetworkService.GetInstance();
			List<FriendInfo> list = ns.GetFriendCache();
			int n = list.Count;
			
			if (Setting.IsViewer)
			{
				// Each cache entry's Username is matched against uid1 for the left side or uid2
				// for the right, and the loop stops once both are found.
				for (int i = 0; i < n; ++i)
				{
					if (list[i].Username.Equals((string)Setting.ViewerData["uid1"]))
					{
						leftFriended = true;
					}
					else if (list[i].Username.Equals((string)Setting.ViewerData["uid2"]))
					{
						rightFriended = true;
					}
					
					if (leftFriended && rightFriended)
						break;
				}
			}
			else
			{
				// A player has a single opponent, so finding oppName in the cache marks both sides
				// friended and hides both buttons.
				string oppName = ns.oppName;
				
				for (int i = 0; i < n; ++i)
				{
					if (list[i].Username == oppName)
					{
						leftFriended = true;
						rightFriended = true;
						break;
					}
				}
			}
			
			// Both buttons are shown, then each side found as a friend is hidden again; a player
			// whose opponent is not cached sees both buttons.
			FriendBtnLeft.SetActive(true);
			FriendBtnRight.SetActive(true);
			
			if (leftFriended)
			{
				FriendBtnLeft.SetActive(false);
			}
			
			if (rightFriended)
			{
				FriendBtnRight.SetActive(false);
			}
		}
	}
}
