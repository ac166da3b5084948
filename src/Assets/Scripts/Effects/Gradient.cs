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
		int num = vertices.Length;
		float num2 = vertices[0].y;
		float num3 = vertices[0].y;
		for (int i = 1; i < num; i++)
		{
			float y = vertices[i].y;
			if (y > num3)
			{
				num3 = y;
			}
			else if (y < num2)
			{
				num2 = y;
			}
		}
		float num4 = num3 - num2;
		Color[] colors = aMesh.colors;
		for (int j = 0; j < num; j++)
		{
			Color[] array = colors;
			int num5 = j;
			Color32 b = this.bottomColor;
			Color32 a = this.topColor;
			float t = (vertices[j].y - num2) / num4;
			array[num5] = Color32.Lerp(b, a, t);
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
		if (count == 0)
		{
			return;
		}
		float num = vertexList[0].position.y;
		float num2 = vertexList[0].position.y;
		for (int i = 1; i < count; i++)
		{
			float y = vertexList[i].position.y;
			if (y > num2)
			{
				num2 = y;
			}
			else if (y < num)
			{
				num = y;
			}
		}
		float num3 = num2 - num;
		for (int j = 0; j < count; j++)
		{
			UIVertex value = vertexList[j];
			value.color = Color32.Lerp(this.bottomColor, this.topColor, (value.position.y - num) / num3);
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
		vh.Clear();
		vh.AddUIVertexTriangleStream(list);
	}
}
