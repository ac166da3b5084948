// Stands in for UnityEngine.UI's mesh effects (BaseMeshEffect, Shadow, Outline) and VertexHelper, which holds
// the UI vertices as a triangle stream. Nothing is drawn, so Shadow and Outline only hold their settings.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract partial class BaseMeshEffect : UIBehaviour
	{
		public virtual void ModifyMesh(Mesh mesh) { }
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public partial class Shadow : BaseMeshEffect
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
		public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);

		public override void ModifyMesh(VertexHelper vh) { }
	}

	public partial class Outline : Shadow
	{
	}

	public partial class VertexHelper
	{
		private readonly List<UIVertex> m_Vertices = new List<UIVertex>();

		public void Clear() { m_Vertices.Clear(); }
		public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(m_Vertices); }
		public void AddUIVertexTriangleStream(List<UIVertex> verts) { m_Vertices.AddRange(verts); }
	}
}
