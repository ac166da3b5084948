// Stands in for UnityEngine.Animator and RuntimeAnimatorController: the controller is held, nothing animates.
namespace UnityEngine
{
	public partial class RuntimeAnimatorController : Object
	{
	}

	public partial class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
	}
}
