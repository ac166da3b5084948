// Stands in for UnityEngine.UI's controls (Selectable, Button, Slider, InputField): they hold their values
// and raise their events (Button.onClick on submit, Slider.onValueChanged, InputField.onEndEdit).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class Selectable : UIBehaviour
	{
		private bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		public virtual bool IsInteractable() { return m_Interactable; }
	}

	public partial class Button : Selectable, ISubmitHandler
	{
		public class ButtonClickedEvent : UnityEvent { }

		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (IsActive() && IsInteractable())
				m_OnClick.Invoke();
		}
	}

	public partial class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }

		private float m_MinValue = 0f;
		private float m_MaxValue = 1f;
		private bool m_WholeNumbers = false;
		private float m_Value;
		private SliderEvent m_OnValueChanged = new SliderEvent();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, false); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, false); } }
		public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, false); } }
		public virtual float value { get { return m_Value; } set { Set(value, true); } }
		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		// The value is kept inside [minValue, maxValue] (rounded when wholeNumbers); a change is announced.
		private void Set(float input, bool sendCallback)
		{
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_WholeNumbers)
				v = Mathf.Round(v);
			if (m_Value == v)
				return;
			m_Value = v;
			if (sendCallback)
				m_OnValueChanged.Invoke(v);
		}
	}

	public partial class InputField : Selectable
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		public class SubmitEvent : UnityEvent<string> { }

		public class OnChangeEvent : UnityEvent<string> { }

		private string m_Text = string.Empty;

		public OnValidateInput onValidateInput;
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? string.Empty;
				if (m_Text == value)
					return;
				m_Text = value;
				onValueChanged.Invoke(m_Text);
			}
		}
	}
}
