using Xunit;

public class ShareTests
{
	[Fact]
	public void OnADesktopShareSaysItFailed()
	{
		Session s = Play.Start().Run("press Menu");
		Assert.True(s.Shows("[Share]"));
		s.Run("press Share");
		Assert.True(s.Shows("InfoTitle: Error") && s.Shows("InfoContent: The board could not be shared."));
	}

	[Fact]
	public void OnAMobileShareLogsInAndPostsTheBoard()
	{
		Session s = Play.Start("--mobile").Run("press Menu", "press Share");
		Assert.True(FB.IsLoggedIn);
		Assert.True(s.Shows("InfoTitle: Info") && s.Shows("InfoContent: The board was shared."));
		Assert.False(s.Shows("BusyText: Please wait..."));
	}
}
