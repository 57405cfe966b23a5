using Xunit;

public class ChallengeTests
{
	[Fact]
	public void AMateInOneIsWon()
	{
		Session s = Play.Start("--challenge", "0");
		Assert.True(s.Shows("ChallengeInfo: Moves left: 1"));
		Assert.False(s.Shows("[Undo]"));
		s.Run("drag a1 a8");
		Assert.True(s.Shows("Result: You win!"));
	}

	[Fact]
	public void AWrongMoveFailsAndRematchStartsAgain()
	{
		Session s = Play.Start("--challenge", "0").Run("drag g1 g2");
		Assert.True(s.Shows("ChallengeInfo: Challenge failed") && s.Shows("Result: You lose."));
		Assert.Equal("......K.", s.Rank(2));
		s.Run("press Rematch");
		Assert.True(s.Shows("ChallengeInfo: Moves left: 1"));
		Assert.Equal("R.....K.", s.Rank(1));
	}

	[Fact]
	public void InAMateInTwoTheCounterDropsTheEngineAnswersAndTheMateWins()
	{
		Session s = Play.Start("--challenge", "1").Run("drag a2 a7");
		Assert.True(s.Shows("ChallengeInfo: Moves left: 1"));
		Assert.Equal(".......k", s.Rank(8));
		s.Run("drag b1 b8");
		Assert.True(s.Shows("Result: You win!"));
	}
}
