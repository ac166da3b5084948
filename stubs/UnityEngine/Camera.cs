// Stand-in for UnityEngine.Camera (Unity engine): an orthographic camera's screen/world conversion; Camera.main is the
// first active and enabled camera tagged "MainCamera". It draws nothing.
using System;

namespace UnityEngine
{
	public partial class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public Color backgroundColor;
		public RenderTexture targetTexture { get; set; }
		float m_aspect = -1f;

		public static Camera main
		{
			get
			{
				foreach (Object o in Engine.LiveObjects(typeof(Camera), false))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.CompareTag("MainCamera")) return c;
				}
				return null;
			}
		}

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return m_aspect > 0f ? m_aspect : pixelWidth / (float)pixelHeight; } set { m_aspect = value; } }

		// Screen pixels (z: distance in front of the camera) to world.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float x = (p.x / pixelWidth - 0.5f) * 2f * orthographicSize * aspect;
			float y = (p.y / pixelHeight - 0.5f) * 2f * orthographicSize;
			Transform t = transform;
			return t.rotation * new Vector3(x, y, p.z) + t.position;
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Transform t = transform;
			Vector3 l = Quaternion.Inverse(t.rotation) * (p - t.position);
			return new Vector3((l.x / (2f * orthographicSize * aspect) + 0.5f) * pixelWidth, (l.y / (2f * orthographicSize) + 0.5f) * pixelHeight, l.z);
		}
	}
}
