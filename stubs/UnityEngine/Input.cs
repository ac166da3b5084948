// Stand-in for UnityEngine.Input (Unity engine): the host or a test sets the pointer and keys
// (Input.SetMouse, SetKey); each frame the changes since the last frame give the Down/Up answers, and
// OnMouseDown/OnMouseDrag/OnMouseUp(AsButton) go to the 2D collider under the pointer, as seen by Camera.main.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Input
	{
		static Vector3 s_mousePosition;
		static readonly bool[] s_mouse = new bool[3], s_mouseFrame = new bool[3], s_mousePrevFrame = new bool[3];
		static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_keysFrame = new HashSet<KeyCode>(), s_keysPrevFrame = new HashSet<KeyCode>();
		static GameObject s_mouseTarget;

		public static bool multiTouchEnabled { get; set; } = true;

		static Input() { Engine.Resetting += Reset; }

		#region For the host and tests
		// The pointer in screen pixels and whether button 0 (or another) is held.
		public static void SetMouse(Vector2 position, bool held, int button = 0)
		{
			s_mousePosition = new Vector3(position.x, position.y, 0f);
			s_mouse[button] = held;
		}
		public static void SetKey(KeyCode key, bool held) { if (held) s_keys.Add(key); else s_keys.Remove(key); }
		#endregion

		public static Vector3 mousePosition { get { return s_mousePosition; } }
		public static bool GetMouseButton(int button) { return s_mouseFrame[button]; }
		public static bool GetMouseButtonDown(int button) { return s_mouseFrame[button] && !s_mousePrevFrame[button]; }
		static bool GetMouseButtonUp(int button) { return !s_mouseFrame[button] && s_mousePrevFrame[button]; }
		public static bool GetKeyDown(KeyCode key) { return s_keysFrame.Contains(key) && !s_keysPrevFrame.Contains(key); }
		// The host's pointer is the mouse: no touches.
		public static int touchCount { get { return 0; } }

		// Once a frame, before Update: what is held now becomes this frame's state; mouse messages to colliders.
		internal static void Step()
		{
			for (int i = 0; i < 3; i++) { s_mousePrevFrame[i] = s_mouseFrame[i]; s_mouseFrame[i] = s_mouse[i]; }
			s_keysPrevFrame.Clear(); s_keysPrevFrame.UnionWith(s_keysFrame);
			s_keysFrame.Clear(); s_keysFrame.UnionWith(s_keys);

			GameObject under = null;
			Camera cam = Camera.main;
			if (cam != null && (GetMouseButtonDown(0) || GetMouseButtonUp(0)))
			{
				Collider2D c = Physics2D.PointerHit(cam.ScreenToWorldPoint(s_mousePosition));
				under = c != null ? c.gameObject : null;
			}
			if (GetMouseButtonDown(0))
			{
				s_mouseTarget = under;
				if (under != null) Lifecycle.SendToObject(under, "OnMouseDown");
			}
			else if (GetMouseButton(0) && s_mouseTarget != null) Lifecycle.SendToObject(s_mouseTarget, "OnMouseDrag");
			else if (GetMouseButtonUp(0) && s_mouseTarget != null)
			{
				GameObject target = s_mouseTarget;
				s_mouseTarget = null;
				Lifecycle.SendToObject(target, "OnMouseUp");
				if (under == target) Lifecycle.SendToObject(target, "OnMouseUpAsButton");
			}
		}

		static void Reset()
		{
			s_mousePosition = Vector3.zero;
			Array.Clear(s_mouse, 0, 3); Array.Clear(s_mouseFrame, 0, 3); Array.Clear(s_mousePrevFrame, 0, 3);
			s_keys.Clear(); s_keysFrame.Clear(); s_keysPrevFrame.Clear();
			s_mouseTarget = null;
		}
	}
}
