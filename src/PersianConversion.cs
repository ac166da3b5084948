/*
 * Converts a Text component's content once, at Start, with Fa.faConvert and writes it back. Text
 * changed later is not converted.
 */
using UnityEngine;
using UnityEngine.UI;

public class PersianConversion : MonoBehaviour
{
	public Text m_textToConvert;

	private void Start()
	{
		string text = this.m_textToConvert.text;
		this.m_textToConvert.text = System.Collections.Fa.faConvert(text);
	}

	private void Update()
	{
	}
}
