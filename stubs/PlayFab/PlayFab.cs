// Stand-in for the PlayFab client SDK: the calls the game makes, answered at once from this
// player's friend list kept in memory (there is no PlayFab service here).
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab
{
	public class PlayFabError
	{
		public string ErrorMessage;
	}

	public static class PlayFabClientAPI
	{
		static readonly List<FriendInfo> friends = new List<FriendInfo>();

		public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			bool created = !friends.Exists(f => f.Username == request.FriendUsername);
			if (created) friends.Add(new FriendInfo { Username = request.FriendUsername, Tags = new List<string>() });
			resultCallback?.Invoke(new AddFriendResult { Created = created });
		}

		public static void SetFriendTags(SetFriendTagsRequest request, Action<SetFriendTagsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			// Matches the friend's Username against FriendPlayFabId; PlayFab matches the friend's
			// PlayFab ID.
			FriendInfo friend = friends.Find(f => f.Username == request.FriendPlayFabId);
			if (friend == null)
			{
				errorCallback?.Invoke(new PlayFabError { ErrorMessage = "Not a friend: " + request.FriendPlayFabId });
				return;
			}
			friend.Tags = request.Tags;
			resultCallback?.Invoke(new SetFriendTagsResult());
		}

		public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			if (string.IsNullOrEmpty(request.AccessToken)) errorCallback?.Invoke(new PlayFabError { ErrorMessage = "No access token" });
			else resultCallback?.Invoke(new LinkFacebookAccountResult());
		}

		public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			// Calls back before returning; PlayFab's client API calls back later, once its web
			// request completes.
			resultCallback?.Invoke(new GetFriendsListResult { Friends = new List<FriendInfo>(friends) });
		}
	}
}

namespace PlayFab.ClientModels
{
	public class AddFriendRequest { public string FriendUsername; }
	public class AddFriendResult { public bool Created; }
	public class SetFriendTagsRequest { public string FriendPlayFabId; public List<string> Tags; }
	public class SetFriendTagsResult { }
	public class LinkFacebookAccountRequest { public string AccessToken; }
	public class LinkFacebookAccountResult { }
	public class GetFriendsListRequest { }
	public class GetFriendsListResult { public List<FriendInfo> Friends; }
	public class FriendInfo { public string Username; public List<string> Tags; }
}
