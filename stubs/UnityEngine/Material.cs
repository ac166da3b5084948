// Stands in for UnityEngine.Material and Shader: a material holds the shader and the named properties set on it;
// nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Shader : Object
	{
	}

	public partial class Material : Object
	{
		private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_Properties = new Dictionary<string, object>(source.m_Properties);
		}

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		private T Get<T>(string property) { return m_Properties.TryGetValue(property, out object v) && v is T t ? t : default(T); }

		public Color GetColor(string name) { return Get<Color>(name); }
		public void SetColor(string name, Color value) { m_Properties[name] = value; }
		public void SetFloat(string name, float value) { m_Properties[name] = value; }
		public void SetTexture(string name, Texture value) { m_Properties[name] = value; }
		public void SetVector(string name, Vector4 value) { m_Properties[name] = value; }
	}
}
