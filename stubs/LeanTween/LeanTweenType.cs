// Stands in for LeanTween's LeanTweenType: the easing curves a tween can follow.
public enum LeanTweenType
{
	/// <summary>
	/// Only some of LeanTween's values; the real enum also has easeInOutQuad.
	/// </summary>
	linear, easeInQuad, easeOutQuad, easeInCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart,
	easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutBounce,
	easeInBack, easeOutBack, easeOutElastic
}
