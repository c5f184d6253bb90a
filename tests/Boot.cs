using System;
using System.IO;
using UnityEngine;
using Xunit;

// The Unity stand-in is one static engine: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Boots the game through the start's own builders, as the program does.</summary>
public static class Boot
{
	public static StringWriter Output;

	/// <summary>A fresh engine and data folder, the menu scene loaded and the main menu shown.</summary>
	public static ConsoleHost Menu(string sDataFolder = null)
	{
		Host.Reset();
		// A new process: the game's static state starts empty too.
		TSaveLoadManager.CurrentGameState.Clear();
		LocalizationManager.m_xActiveLanguage = null;
		TInput.m_xFocusManager = new FocusManager();
		Ralleno.Framework20.UserData.DataFolder = sDataFolder ?? Path.Combine(Path.GetTempPath(), "airport-tests-" + Guid.NewGuid().ToString("N"));
		Output = new StringWriter();
		ConsoleHost xHost = new ConsoleHost(Output);
		xHost.Boot();
		Until(xHost, () => MainGameMenu.me != null && MainGameMenu.me.MainMenu.m_bVisible, 300);
		return xHost;
	}

	/// <summary>Runs frames until the condition holds; fails after iMaxFrames.</summary>
	public static void Until(ConsoleHost xHost, Func<bool> fCondition, int iMaxFrames)
	{
		for (int i = 0; i < iMaxFrames; i++)
		{
			if (fCondition())
				return;
			xHost.Frames(1);
		}
		Assert.True(fCondition(), "condition not met after " + iMaxFrames + " frames");
	}

	/// <summary>What the start's `show` line prints now.</summary>
	public static string Screen(ConsoleHost xHost)
	{
		Output.GetStringBuilder().Clear();
		xHost.Show();
		return Output.ToString();
	}
}
