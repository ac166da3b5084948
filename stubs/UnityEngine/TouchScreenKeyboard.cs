// Stands in for UnityEngine.TouchScreenKeyboard: no on-screen keyboard on this machine.
namespace UnityEngine
{
	public partial class TouchScreenKeyboard
	{
	}
}
