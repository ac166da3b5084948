// Stands in for the device's screen recorder (ReplayKit on iOS, the system recorder on Android) that the game's
// Replays feature drives. A plain device: it "records" between StartRecording and StopRecording, keeps the finished
// recording until it is discarded or a new one starts, and "shows" it by noting the preview.
// Nothing is captured or shown.
public static class ScreenRecorder
{
	public class Recording
	{
	}

	/// <summary>Whether the device can record its screen.</summary>
	public static bool IsAvailable = true;

	static ScreenRecorder() { UnityEngine.Engine.Resetting += () => { IsRecording = false; LastRecording = LastPreviewed = null; IsAvailable = true; }; }

	public static bool IsRecording { get; private set; }

	/// <summary>The finished recording, null while recording and after a discard.</summary>
	public static Recording LastRecording { get; private set; }

	/// <summary>The recording last shown in the preview.</summary>
	public static Recording LastPreviewed { get; private set; }

	/// <summary>Starts a new recording (dropping the last one); false when the device can't or is already recording.</summary>
	public static bool StartRecording()
	{
		if (!IsAvailable || IsRecording)
		{
			return false;
		}
		LastRecording = null;
		IsRecording = true;
		return true;
	}

	/// <summary>Finishes the recording and returns it; null when nothing was recording.</summary>
	public static Recording StopRecording()
	{
		if (!IsRecording)
		{
			return null;
		}
		LastRecording = new Recording();
		IsRecording = false;
		return LastRecording;
	}

	public static void Discard()
	{
		LastRecording = null;
	}

	/// <summary>Shows the finished recording in the device's preview; false when there is none.</summary>
	public static bool ShowPreview()
	{
		if (LastRecording == null)
		{
			return false;
		}
		LastPreviewed = LastRecording;
		return true;
	}
}
