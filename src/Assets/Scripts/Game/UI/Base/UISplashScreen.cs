/*
 * Splash screen view that callers drive from outside: they push loading progress into the bar,
 * then trigger a fade to white. Awake and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISplashScreen : MonoBehaviour
{
	#region members

	#region inspector
	[SerializeField]
	private Image m_bar;

	[SerializeField]
	private Image m_backing;

	[SerializeField]
	private Image m_logo;

	#endregion

	#endregion

	#region methods

	#region initializing

    private void Awake()
    {
               
    }

	#endregion

	#region updating

    private void Update()
    {

    }

	#endregion

	#region setters

	internal void SetProgress(float prog)
	{
		// Only x is scaled, so a prog of 0.5 draws half the bar's width.
		m_bar.rectTransform.localScale = new Vector3(prog, 1f, 1f);
	}

    internal float ToWhite()
    {
        LeanTween.color(m_backing.rectTransform, Color.white, 0.3f);
        LeanTween.alpha(m_logo.rectTransform, 0f, 0.3f);
        // Returns the shared 0.3 s tween length so the caller can wait for both tweens to finish.
        return 0.3f;
    }

	#endregion

	#endregion
}
