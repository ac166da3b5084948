// Stand-in helper (not a product): answers that the real online services and devices give through their callbacks
// are queued here and run on a later frame of the engine stand-in's frame loop (at Engine.BeforeLateUpdate), as
// they would come. Engine.Reset drops the pending answers and puts every service stand-in back to its start.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Stubs
{
	internal static class Later
	{
		private struct Entry
		{
			public int frame;
			public Action action;
		}

		private static readonly List<Entry> s_queue = new List<Entry>();

#pragma warning disable CA2255 // a module initializer is how the stand-in joins the frame loop with no call from the game
		[ModuleInitializer]
		internal static void Join()
		{
			Engine.BeforeLateUpdate += Flush;
			Engine.Resetting += ResetServices;
		}

		/// Runs the action in the next frame (never inside the frame that asked).
		public static void Call(Action action)
		{
			s_queue.Add(new Entry { frame = Time.frameCount, action = action });
		}

		/// Runs what was asked in an earlier frame. An exception thrown by an answer's callback (the game's code)
		/// is reported like Unity logs it, and the other answers still run.
		private static void Flush()
		{
			int now = Time.frameCount;
			List<Entry> due = s_queue.FindAll(e => e.frame < now);
			s_queue.RemoveAll(e => e.frame < now);
			foreach (Entry e in due)
			{
				try
				{
					e.action();
				}
				catch (Exception ex)
				{
					Engine.Report(ex);
				}
			}
		}

		private static void ResetServices()
		{
			s_queue.Clear();
			PlayFab.PlayFabServer.Reset();
			Facebook.Unity.FB.TestReset();
			Prime31.PlayGameServices.TestReset();
			Prime31.EtceteraAndroid.TestReset();
			GooglePlayBilling.BillingClient.Reset();
			GameAnalyticsSDK.GameAnalytics.SentEvents.Clear();
			StuckPixel.SPAndroidShare.Shared.Clear();
		}
	}
}
