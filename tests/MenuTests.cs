/*
 * Boots to the menu, then checks that the splash held at least three seconds and that only the
 * main page shows, with a version line.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void J1_SplashThenMainMenu()
	{
		ConsoleHost xHost = Boot.Menu();
		Assert.True(Time.time >= 3.0f, "the splash stays at least 3 s");
		string sScreen = Boot.Screen(xHost);
		Assert.Contains("[MenuPage] Page_Main", sScreen);
		Assert.DoesNotContain("[MenuPage] Page_Options", sScreen);
		Assert.Contains("versionText: Development Build v.", sScreen);
	}
}
