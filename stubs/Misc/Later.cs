// Stand-in helper (not a product): answers that the real online services and devices give through their
// callbacks are queued here and run on a later frame of the engine stand-in's frame loop, as they would come.
using System;
using System.Collections.Generic;

namespace Stubs
{
	internal static partial class Later
	{
		private struct Entry
		{
			public int tick;
			public Action action;
		}

		private static List<Entry> s_queue = new List<Entry>();
		private static int s_tick;

		/// Runs the action on the next frame (never inside the frame that asked).
		public static void Call(Action action)
		{
			Hook();
			s_queue.Add(new Entry { tick = s_tick, action = action });
		}

		static partial void Hook();

		/// One frame has reached its answer point: runs what was queued on an earlier frame.
		public static void Flush()
		{
			List<Entry> due = s_queue.FindAll(e => e.tick < s_tick);
			s_queue.RemoveAll(e => e.tick < s_tick);
			s_tick++;
			foreach (Entry e in due)
			{
				e.action();
			}
		}

		/// Drops every pending answer (a new run or test).
		public static void Clear()
		{
			s_queue.Clear();
		}
	}
}
