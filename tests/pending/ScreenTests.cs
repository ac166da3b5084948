using System.IO;
using System.Reflection;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The screens the run and the options rest on, on the game as the host boots it: the HUD's distance, pause and
// resume (and quit) from the HUD's pause button.
[Collection("Engine")]
public class ScreenTests
{
	static void Boot()
	{
		Host.Boot(Path.Combine(Path.GetTempPath(), "screen-tests-" + System.Guid.NewGuid()));
	}

	static object Get(object target, string field)
	{
		return target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
	}

	// The run under way, as GameStateBase.StartSession leaves it when the kong leaves the start node.
	static void StartRun()
	{
		typeof(GameStateBase).GetField("m_state", BindingFlags.NonPublic | BindingFlags.Instance)
			.SetValue(Game.State.CurrentState, GameStateBase.SessionState.PLAYING);
		Game.UI.ShowInGame();
	}

	[Fact]
	public void HudShowsTheDistanceTheRunReaches()
	{
		Boot();
		StartRun();
		Game.State.Score.SetHeight(57.4f);
		Engine.Frame();
		Assert.True(Game.UI.InGame.IsShowing());
		Assert.Equal("57", ((UIScore)Get(Game.UI.InGame, "m_distance")).GetString());
	}

	[Fact]
	public void PauseStopsTheRunAndResumeContinuesIt()
	{
		Boot();
		StartRun();
		Engine.Run(5);
		UIPause pause = (UIPause)Get(Game.UI, "m_pause");

		Game.UI.InGame.OnClickedPause();
		Engine.Frame();
		Assert.True(pause.IsShowing());
		float sessionTime = Game.State.SessionTime;
		Engine.Run(30);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(sessionTime, Game.State.SessionTime);

		pause.OnClickedResume();
		Engine.Run(30);
		Assert.False(pause.IsShowing());
		Assert.True(Game.State.IsPlaying);
		Assert.True(Game.State.SessionTime > sessionTime);
	}

	[Fact]
	public void QuitFromPauseEndsTheRunAtTheTitle()
	{
		Boot();
		StartRun();
		Game.UI.InGame.OnClickedPause();
		Engine.Frame();
		UIPause pause = (UIPause)Get(Game.UI, "m_pause");

		pause.OnClickedQuit();
		Engine.Run(120);
		Assert.False(pause.IsShowing());
		Assert.False(Game.UI.InGame.IsShowing());
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Game.State.NormalMode || Game.State.PrizeWheelMode);
		Assert.False(Game.State.IsPlaying);
	}
}
