using System;

/// <summary>
/// The game's online services shared by the screens.
/// </summary>
public static class OnlineControl
{
	/// <summary>When this version was published.</summary>
	public static readonly DateTime publishDate = new DateTime(2015, 6, 1);

	public static void InitFB()
	{
		if (!FB.IsInitialized)
			FB.Init();
	}
}
