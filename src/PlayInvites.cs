/*
 * Gives an invitation API that does no work here. Sending only logs that it is unsupported. The
 * completion callback is an empty delegate, so it can be invoked without a null check, and the
 * invite count is always 1.
 */
using System;
using UnityEngine;

public class PlayInvites
{
	public static Action<bool> OnAppInviteComplete = delegate(bool success)
	{
	};

	public static void SendInvitation(string title, string action, string message, string deepLink)
	{
		Debug.Log("PlayInvites:SendInvitation Not Supported on this platform");
	}

	internal static int GetNumInvites()
	{
		return 1;
	}
}
