using UnityEngine;

/// <summary>
/// The pause overlay shown by UI.SetPaused while the run is stopped (Game.SetGamePaused). Resume continues the run;
/// quit leaves it and goes back to the mode's start node.
/// </summary>
public class UIPause : UIScreen
{
    public void OnClickedResume()
    {
        Game.UI.HidePauseScreen();
    }

    public void OnClickedQuit()
    {
        Game.UI.HidePauseScreen();
        Game.UI.InGame.Hide();
        Game.UI.InGameChallenge.Hide();
        // The player and its particles go before the state switch, so nothing from the run is left
        // behind in the next state.
        Game.Player.DespawnPersistentParticles();
        Game.Player.DespawnPlayer();
        // The transition is set before either switch below.
        Game.State.Transisioning = GameStateMachine.Transition.UP;
        if (Game.State.DailyChallengeMode)
        {
            Game.State.SwitchState(GameStateDailyChallenge.ID);
        }
        else
        {
            Game.UI.ToTitle();
        }
        // The level returns to base after the daily challenge state or the title has been entered.
        Game.Level.OnReturnToBase();
    }
}
