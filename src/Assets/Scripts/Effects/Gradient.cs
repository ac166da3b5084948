/*
 * Recolours a UI graphic's vertices with a vertical gradient: the lowest vertex gets bottomColor,
 * the highest gets topColor, and the rest are interpolated by height. The UI pipeline calls
 * ModifyMesh(VertexHelper), which copies the triangle stream, recolours it in ModifyVertices and
 * rebuilds the mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{
	[SerializeField]
	private Color32 topColor = Color.white;

	[SerializeField]
	private Color32 bottomColor = Color.black;

	public Color32 TopColor
	{
		get
		{
			return this.topColor;
		}
		set
		{
			this.topColor = value;
		}
	}

	public Color32 BottomColor
	{
		get
		{
			return this.bottomColor;
		}
		set
		{
			this.bottomColor = value;
		}
	}

	public override void ModifyMesh(Mesh aMesh)
	{
		if (!base.IsActive())
		{
			return;
		}
		Vector3[] vertices = aMesh.vertices;
		int count = vertices.Length;
		float bottomY = vertices[0].y;
		float topY = vertices[0].y;
		// The else-if is enough because both bounds start at the first vertex, so one value cannot
		// be both a new top and a new bottom.
		for (int i = 1; i < count; i++)
		{
			float y = vertices[i].y;
			if (y > topY)
			{
				topY = y;
			}
			else if (y < bottomY)
			{
				bottomY = y;
			}
		}
		float height = topY - bottomY;
		Color[] colors = aMesh.colors;
		for (int j = 0; j < count; j++)
		{
			colors[j] = Color32.Lerp(this.bottomColor, this.topColor, (vertices[j].y - bottomY) / height);
		}
		aMesh.colors = colors;
	}

	private void ModifyVertices(List<UIVertex> vertexList)
	{
		if (!base.IsActive())
		{
			return;
		}
		int count = vertexList.Count;
		// Returns early because the scan below reads element 0.
		if (count == 0)
		{
			return;
		}
		float bottomY = vertexList[0].position.y;
		float topY = vertexList[0].position.y;
		for (int i = 1; i < count; i++)
		{
			float y = vertexList[i].position.y;
			if (y > topY)
			{
				topY = y;
			}
			else if (y < bottomY)
			{
				bottomY = y;
			}
		}
		float height = topY - bottomY;
		for (int j = 0; j < count; j++)
		{
			UIVertex value = vertexList[j];
			// Example: with bottom 0 and top 10, a vertex at y 5 gets the colour halfway between
			// bottomColor and topColor.
			value.color = Color32.Lerp(this.bottomColor, this.topColor, (value.position.y - bottomY) / height);
			vertexList[j] = value;
		}
	}

	public override void ModifyMesh(VertexHelper vh)
	{
		if (!base.IsActive())
		{
			return;
		}
		List<UIVertex> list = new List<UIVertex>();
		vh.GetUIVertexStream(list);
		this.ModifyVertices(list);
		// The helper is cleared and refilled because the list holds recoloured copies of the
		// vertices.
		vh.Clear();
		vh.AddUIVertexTriangleStream(list);
	}
}
