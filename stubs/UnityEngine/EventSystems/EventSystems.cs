// Stands in for UnityEngine.EventSystems: UIBehaviour (base of the UI components), EventSystem.current,
// event data and ExecuteEvents, which sends an event to the active handlers on a GameObject.
namespace UnityEngine.EventSystems
{
	public partial class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }

		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public partial class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		protected override void OnEnable() { base.OnEnable(); current = this; }
		protected override void OnDisable() { base.OnDisable(); if (current == this) current = null; }
	}

	public partial class BaseEventData
	{
		protected EventSystem m_EventSystem;
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
	}

	public partial class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public interface IEventSystemHandler { }

	public interface ISubmitHandler : IEventSystemHandler
	{
		void OnSubmit(BaseEventData eventData);
	}

	public static partial class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<ISubmitHandler> submitHandler { get; } = (handler, data) => handler.OnSubmit(data);

		// Calls the function on every component of the target that handles T and is active and enabled;
		// true when one handled it.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null)
				return false;
			bool handled = false;
			foreach (Component component in target.GetComponents<Component>())
			{
				if (!(component is T handler))
					continue;
				Behaviour behaviour = component as Behaviour;
				if (behaviour != null && !behaviour.isActiveAndEnabled)
					continue;
				// A throwing handler stops the loop and the exception reaches the caller in this
				// stub; Unity logs it and goes on to the next handler.
				functor(handler, eventData);
				handled = true;
			}
			return handled;
		}
	}
}
