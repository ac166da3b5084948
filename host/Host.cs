// The start (host): does the Unity player's part. Builds the scene and prefabs (Content), points
// Application.persistentDataPath at the run's data folder, instantiates the scene's Main (its Awake instantiates
// the Game prefab, whose SequenceLoad loads everything) and runs frames until the title is up: SequenceLoad has
// reached UI.ToTitle, the game is inited, the splash is gone and the title's initial fade has run.
// `dotnet run --project host [-- --data DIR]` boots, prints what the title shows and exits; the next run starts
// from this run's save (DIR defaults to a folder beside the program).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static Prefabs;

public static class Host
{
	// Frames allowed for the boot (60 a second).
	public const int MAX_BOOT_FRAMES = 60 * 30;

	// Boots the game with its data (PlayerPrefs, saved files) in dataDir; returns once the title is up.
	public static void Boot(string dataDir)
	{
		// Reset runs before anything else so this boot starts from the engine's empty state.
		Engine.Reset();
		// A new process: the game's statics start empty, so no native alert of an earlier boot is still awaited.
		typeof(NativeUtils).GetField("OnNativeAlertResult", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		Directory.CreateDirectory(dataDir);
		// The data folder is set before the content is built and instantiated, so anything the
		// game reads while waking uses this run's folder; the full path makes a relative --data
		// resolve against the current directory.
		Application.persistentDataPath = Path.GetFullPath(dataDir);
		UnityEngine.Object.Instantiate(Content.Build());
		// The title check comes before each frame, so a game already at the title runs no frames.
		for (int frame = 0; !AtTitle(); frame++)
		{
			// 60 * 30 = 1800 frames, 30 seconds of game time at 60 frames a second.
			if (frame >= MAX_BOOT_FRAMES)
				throw new InvalidOperationException("the boot did not reach the title in " + frame + " frames" + ErrorsText());
			Engine.Frame();
		}
	}

	// The distinct errors the game's code threw (each with the place it was thrown), for a failed boot.
	static string ErrorsText()
	{
		List<string> seen = new List<string>();
		foreach (Exception e in Engine.Errors)
		{
			// The first stack line outside System code marks where the game threw; with no stack
			// trace, or only System lines, the place is left empty.
			string at = e.StackTrace == null ? "" : System.Array.Find(e.StackTrace.Split('\n'), l => !l.Trim().StartsWith("at System.")) ?? "";
			at = at.Trim();
			string line = e.GetType().Name + ": " + e.Message + " " + at;
			// Each distinct error is listed once, in the order it was first thrown.
			if (!seen.Contains(line)) seen.Add(line);
		}
		UnityEngine.Object splash = UnityEngine.Object.FindObjectOfType(T("UISplashScreen"));
		// The bar's x scale runs from 0 to 1, so 0.4 reads "loading stopped at 40 %"; this line
		// goes first.
		if (splash != null) seen.Insert(0, "loading stopped at " + ((Image)Get(splash, "m_bar")).rectTransform.localScale.x * 100 + " %");
		return seen.Count == 0 ? "" : "\n" + string.Join("\n", seen);
	}

	// The title is up: the game is inited, the splash destroyed and the initial fade over (the fader hidden again).
	static bool AtTitle()
	{
		object game = Field(T("Game"), "s_instance").GetValue(null);
		// The instance is null until Main's Awake has created the Game, so it is checked before
		// any of its fields are read.
		if (game == null || !(bool)Get(game, "m_isInited") || UnityEngine.Object.FindObjectOfType(T("UISplashScreen")) != null) return false;
		RectTransform fader = (RectTransform)Get(Get(game, "m_ui"), "m_fader");
		return !fader.gameObject.activeSelf;
	}

	// What the title shows: the state, the coin total, the selected character's name and the best score.
	public static string TitleText()
	{
		Type game = T("Game");
		object state = Static(game, "State"), inventory = Static(game, "Inventory"), scoreboard = Static(game, "Scoreboard");
		object title = Property(Static(game, "UI"), "Title");
		string characterId = (string)Call(Field(game, "s_instance").GetValue(null), "GetSelectedCharacter");
		return "state: " + Property(state, "CurrentStateID") + "\n"
			+ "coins: " + Property(inventory, "TotalCoins") + "\n"
			+ "character: " + ((Text)Get(title, "m_characterName")).text + " (" + characterId + ")\n"
			+ "best: " + Call(scoreboard, "GetMyBest");
	}

	static object Static(Type t, string property) { return t.GetProperty(property, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null); }
	static object Property(object o, string property) { return o.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o); }
	static object Call(object o, string method, params object[] args) { return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(o, args); }

	// The player closing the app: it goes to the background (the game saves), then quits (PlayerPrefs written).
	public static void Quit()
	{
		// Losing focus comes first so the game saves before Quit writes PlayerPrefs.
		Engine.Focus(false);
		Application.Quit();
	}

	public static int Main(string[] args)
	{
		string dataDir = Path.Combine(AppContext.BaseDirectory, "data");
		// A trailing "--data" with no value is ignored; if the option is given more than once, the
		// last value wins.
		for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--data") dataDir = args[i + 1];
		Engine.LogErrors = false;
		Boot(dataDir);
		Console.WriteLine(TitleText());
		Quit();
		return 0;
	}
}
