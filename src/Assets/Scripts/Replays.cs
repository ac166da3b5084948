using UnityEngine;

/// <summary>
/// Gameplay replays over the device's screen recorder: the player's option (saved), recordings started and stopped
/// by the game states, and the last finished recording, which can be shown (to watch and share) until it is
/// discarded or a new recording starts.
/// </summary>
public static class Replays
{
	/// <summary>The device can record its screen.</summary>
	public static bool IsRecordingAvailable()
	{
		return ScreenRecorder.IsAvailable;
	}

	public static bool IsGameplayRecordingEnabled()
	{
		return IsRecordingAvailable() && Game.Save.GetIntValue(GameSave.KeyInt.OPTION_ENABLED_REPLAYS) > 0;
	}

	public static void SetReplaysEnabled(bool enabled = true)
	{
		Game.Save.SetIntValue(GameSave.KeyInt.OPTION_ENABLED_REPLAYS, enabled ? 1 : 0);
		if (!enabled && ScreenRecorder.IsRecording)
		{
			ScreenRecorder.StopRecording();
			ScreenRecorder.Discard();
		}
	}

	/// <summary>Starts recording when the player has replays on; the customize screen's share video
	/// (the CUSTOMIZE state) records whatever the option, and so does a caller that ignores the game state.</summary>
	public static void StartRecording(bool ignoreLastGameState = false)
	{
		if (!IsRecordingAvailable() || ScreenRecorder.IsRecording)
		{
			return;
		}
		if (!ignoreLastGameState && !IsGameplayRecordingEnabled() && !Game.State.CustomMode)
		{
			return;
		}
		ScreenRecorder.StartRecording();
	}

	public static void StopRecording(bool raiseError = false)
	{
		if (ScreenRecorder.StopRecording() == null && raiseError)
		{
			Debug.LogError("Replays: StopRecording with no recording running");
		}
	}

	/// <summary>Shows the last finished recording; nothing happens until a recording has stopped.</summary>
	public static void ShowReplayUI()
	{
		ScreenRecorder.ShowPreview();
	}

	public static void DiscardRecording()
	{
		ScreenRecorder.Discard();
	}

	public static void Destroy()
	{
		ScreenRecorder.StopRecording();
		ScreenRecorder.Discard();
	}
}
