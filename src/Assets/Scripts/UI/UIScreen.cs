/*
 * Base screen showing or hiding itself by toggling its GameObject's active flag.
 */
using UnityEngine;

public class UIScreen : MonoBehaviour
{
	public virtual void Show() { gameObject.SetActive( true ); }
	public virtual void Hide() { gameObject.SetActive( false ); }
	public virtual bool IsShowing() { return gameObject.activeSelf; }
}
