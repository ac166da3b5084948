// Stands in for I2 Localization's Localize component (namespace I2.Loc): shows its term's text, in the current
// language, on the UI Text of its GameObject, and again whenever the language changes.
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	public partial class Localize : MonoBehaviour
	{
		public string Term;

		public void SetTerm(string primary)
		{
			Term = primary;
			OnLocalize();
		}

		public void OnLocalize()
		{
			Text text = GetComponent<Text>();
			if (text == null || string.IsNullOrEmpty(Term)) return;
			string translation = LocalizationManager.GetTranslation(Term);
			if (translation == null) return;
			text.text = LocalizationManager.IsRight2Left ? LocalizationManager.ApplyRTLfix(translation) : translation;
		}

		private void OnEnable()
		{
			LocalizationManager.OnLocalizeEvent += OnLocalize;
			OnLocalize();
		}

		private void OnDisable()
		{
			LocalizationManager.OnLocalizeEvent -= OnLocalize;
		}
	}
}
