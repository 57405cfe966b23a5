using System.Collections.Generic;

/// <summary>
/// The choices made before the game screen opens: the mode, the player's avatar and the animation speed.
/// </summary>
public static class Setting
{
	public const int TURN_TIME_OUT = 60;

	public static bool FastPieceAnimation;

	public static bool IsViewer;
	/// <summary>"uid1" plays white, "uid2" black.</summary>
	public static Dictionary<string, object> ViewerData = new Dictionary<string, object>();

	public static bool IsChallenge;
	public static int ChallengeLevel;

	public static int AvatarId;
	public static int CurrentOppAvatarId;
}
