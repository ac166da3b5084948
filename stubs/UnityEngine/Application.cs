// Stand-in for UnityEngine.Application and NetworkReachability (Unity engine). The host sets persistentDataPath;
// the version is "1.0" and the network reachable over the local network; OpenURL and Quit are recorded.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static partial class Application
	{
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityPlayer");
		public static string version { get; set; } = "1.0";
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested { get; private set; }

		static Application() { Engine.Resetting += () => { OpenedUrls.Clear(); QuitRequested = false; }; }

		public static void OpenURL(string url) { OpenedUrls.Add(url); }

		// Like the player on quit: OnApplicationQuit to every behaviour, PlayerPrefs saved. The host stops the loop.
		public static void Quit()
		{
			if (QuitRequested) return;
			QuitRequested = true;
			Engine.SendToAll("OnApplicationQuit");
			PlayerPrefs.Save();
		}
	}
}
