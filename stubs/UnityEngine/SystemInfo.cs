// Stand-in for UnityEngine.SystemInfo (Unity engine): the device described from the machine the game runs on.
using System;

namespace UnityEngine
{
	public static partial class SystemInfo
	{
		public static string deviceModel { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}
}
