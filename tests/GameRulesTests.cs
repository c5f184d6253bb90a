using UnityEngine;
using Xunit;

public class GameRulesTests
{
	[Fact]
	public void PayAllowsReachingZeroButNeverBelow()
	{
		Host.Reset();
		TGame xGame = new TGame();
		xGame.Money = 100;
		Assert.False(xGame.Pay(101));
		Assert.Equal(100, xGame.Money);
		Assert.True(xGame.Pay(100));
		Assert.Equal(0, xGame.Money);
	}
}
