// Stand-in for UnityEngine.Debug (Unity engine): the log goes to the console (errors to standard error).
using System;

namespace UnityEngine
{
	public static partial class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
	}
}
