using System;
using System.IO;
using UnityEngine;
using Xunit;
using static Play;

// The start (job 1, launch): the host boots the game through Main, Game.SequenceLoad and UI.ToTitle to the title,
// and a second launch starts from the first one's save.
[Collection("Engine")]
public class HostBootTests
{

	[Fact]
	public void BootReachesTheTitleWithTheDefaultCharacterOnTheNormalState()
	{
		Host.Boot(NewDataDir());

		Assert.True(Game.HasGameInitialised);
		Assert.Equal(GameStateNormalGame.ID, Game.State.CurrentStateID);
		Assert.True(Game.UI.Title.IsShowing());
		Assert.Equal("monkey", Game.Player.Template.Id);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SecondLaunchStartsFromTheSaveWithoutFirstPlaySetup()
	{
		string dir = NewDataDir();
		Host.Boot(dir);
		Game.Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_MUSIC, 0);	// first play turned it on; the player turns it off
		Host.Quit();

		// The second boot uses the same data folder; music still at 0 shows the first-play setup
		// did not run again and turn it back on.
		Host.Boot(dir);

		Assert.Equal(0, Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_MUSIC));
	}
}
