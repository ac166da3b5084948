/*
 * Shows the assigned button at start when one is set.
 */
using UnityEngine;

public class IAP_ToggleButton : MonoBehaviour
{
	public GameObject m_iapButton;

	private void Start()
	{
		if (this.m_iapButton.NotNull<GameObject>())
		{
			this.m_iapButton.SetActive(true);
		}
	}

	private void Update()
	{
	}
}
