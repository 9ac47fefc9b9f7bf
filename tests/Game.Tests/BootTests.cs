/*
 * Boots the game: after ten seconds of waiting the main menu is loaded and shows Mike's card, and
 * Escape on the splash asks the host to quit.
 */
using UnityEngine;
using Xunit;

public class BootTests : Run
{
	[Fact]
	public void BootReachesTheMainMenu()
	{
		Start();
		Do("wait 10");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Contains("CardSprite [sprite card_mike]", Show());
	}

	[Fact]
	public void EscapeOnTheSplashEndsTheProgram()
	{
		Start();
		Do("key Escape");
		Assert.True(EngineHost.QuitRequested);
	}
}
