// Stand-in for the Facebook SDK: sign-in and posting are not rebuilt. Login always succeeds and
// a post is answered with what was sent.
using System.Linq;
using UnityEngine;

public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
	public string Text;
}

public static class FB
{
	public static bool IsInitialized;
	public static bool IsLoggedIn;
	public static string AccessToken;

	public static void Init()
	{
		IsInitialized = true;
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		IsLoggedIn = IsInitialized;
		AccessToken = IsLoggedIn ? "token:" + scope : null;
		callback(new FBResult { Text = IsLoggedIn ? "logged in" : "not initialized" });
	}

	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback, WWWForm form)
	{
		callback(IsLoggedIn ? new FBResult { Text = method + " " + query + " " + form.files.Values.Sum(f => f.Length) + " bytes" } : null);
	}
}

namespace Facebook
{
	public enum HttpMethod { GET, POST }
}
