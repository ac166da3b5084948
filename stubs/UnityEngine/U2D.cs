// Stands in for UnityEngine.U2D, which src/ only imports: its sprite atlas type, holding nothing.
namespace UnityEngine.U2D
{
	public partial class SpriteAtlas : Object
	{
	}
}
