// Stands in for LeanTween (the tweening library): moves, scales, fades and colours UI and scene objects over time
// along the named easing, and calls delayed and completion callbacks when due. Tweens are ticked once a frame by
// the engine stand-in's frame loop (Engine.BeforeLateUpdate) with Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class LeanTween
{
	private static readonly List<LTDescr> s_tweens = new List<LTDescr>();

	static LeanTween()
	{
		Engine.Resetting += cancelAll;
	}

	/// <summary>Hooks the tweens to the frame loop (also done by the first tween).</summary>
	public static void init()
	{
		Engine.BeforeLateUpdate -= Update;
		Engine.BeforeLateUpdate += Update;
	}

	private static LTDescr Add(LTDescr tween)
	{
		init();
		s_tweens.Add(tween);
		return tween;
	}

	/// <summary>One frame of every running tween; callbacks may start or cancel tweens.</summary>
	private static void Update()
	{
		float dt = Time.deltaTime;
		foreach (LTDescr tween in s_tweens.ToArray())
		{
			if (tween.m_cancelled) continue;
			try
			{
				if (tween.Tick(dt)) s_tweens.Remove(tween);
			}
			catch (Exception e)
			{
				Engine.Report(e);	// like Unity: logged, and the other tweens go on
			}
		}
		s_tweens.RemoveAll(t => t.m_cancelled);
	}

	#region Tweens
	public static LTDescr alpha(RectTransform rectTrans, float to, float time)
	{
		return Add(new LTDescr(LTDescr.Kind.Alpha, rectTrans.gameObject, time) { m_rect = rectTrans, m_to = new Vector3(to, 0f, 0f) });
	}

	public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
	{
		return Add(new LTDescr(LTDescr.Kind.AlphaCanvas, canvasGroup.gameObject, time) { m_canvas = canvasGroup, m_to = new Vector3(to, 0f, 0f) });
	}

	public static LTDescr color(RectTransform rectTrans, Color to, float time)
	{
		return Add(new LTDescr(LTDescr.Kind.Color, rectTrans.gameObject, time) { m_rect = rectTrans, m_toColor = to });
	}

	public static LTDescr textColor(RectTransform rectTrans, Color to, float time)
	{
		return Add(new LTDescr(LTDescr.Kind.TextColor, rectTrans.gameObject, time) { m_rect = rectTrans, m_toColor = to });
	}

	/// <summary>Moves a UI element's anchored position.</summary>
	public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
	{
		return Add(new LTDescr(LTDescr.Kind.MoveAnchored, rectTrans.gameObject, time) { m_rect = rectTrans, m_to = to });
	}

	/// <summary>Moves an object's world position.</summary>
	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		return Add(new LTDescr(LTDescr.Kind.Move, gameObject, time) { m_to = to });
	}

	public static LTDescr moveY(RectTransform rectTrans, float to, float time)
	{
		return Add(new LTDescr(LTDescr.Kind.MoveAnchoredY, rectTrans.gameObject, time) { m_rect = rectTrans, m_to = new Vector3(to, 0f, 0f) });
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		return Add(new LTDescr(LTDescr.Kind.MoveLocal, gameObject, time) { m_to = to });
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		return Add(new LTDescr(LTDescr.Kind.MoveLocalX, gameObject, time) { m_to = new Vector3(to, 0f, 0f) });
	}

	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		return Add(new LTDescr(LTDescr.Kind.MoveLocalY, gameObject, time) { m_to = new Vector3(to, 0f, 0f) });
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		return Add(new LTDescr(LTDescr.Kind.Scale, gameObject, time) { m_to = to });
	}

	public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
	{
		return scale(rectTrans.gameObject, to, time);
	}

	/// <summary>Calls onUpdate each frame with a value going from `from` to `to`.</summary>
	public static LTDescr value(GameObject gameObject, Action<float> onUpdate, float from, float to, float time)
	{
		return Add(new LTDescr(LTDescr.Kind.Value, gameObject, time) { m_onUpdate = onUpdate, m_from = new Vector3(from, 0f, 0f), m_hasFrom = true, m_to = new Vector3(to, 0f, 0f) });
	}

	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		return delayedCall(null, delayTime, callback);
	}

	/// <summary>Calls back after delayTime; tied to gameObject so that cancel(gameObject) drops it.</summary>
	public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
	{
		return Add(new LTDescr(LTDescr.Kind.Delayed, gameObject, delayTime) { m_onComplete = callback });
	}

	public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action<object> callback)
	{
		return Add(new LTDescr(LTDescr.Kind.Delayed, gameObject, delayTime) { m_onCompleteObject = callback });
	}
	#endregion

	#region Cancel
	/// <summary>Stops every tween and delayed call on gameObject; their completion callbacks are not called.</summary>
	public static void cancel(GameObject gameObject)
	{
		foreach (LTDescr tween in s_tweens)
		{
			if (tween.m_hasTarget && (object)tween.m_target == (object)gameObject) tween.m_cancelled = true;
		}
	}

	public static void cancelAll()
	{
		foreach (LTDescr tween in s_tweens) tween.m_cancelled = true;
		s_tweens.Clear();
	}
	#endregion

	#region Easing
	/// <summary>The value at ratio (0..1) of the way from start to end along the easing.</summary>
	public static float EvaluateTween(LeanTweenType ease, float start, float end, float ratio)
	{
		return start + (end - start) * Ease(ease, ratio, 1f);
	}

	internal static float Ease(LeanTweenType ease, float t, float overshoot)
	{
		const float HALF_PI = Mathf.PI / 2f;
		float back = 1.70158f * overshoot;
		switch (ease)
		{
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case LeanTweenType.easeInCubic: return t * t * t;
			case LeanTweenType.easeInOutCubic: return InOut(t, x => x * x * x);
			case LeanTweenType.easeInQuart: return t * t * t * t;
			case LeanTweenType.easeOutQuart: return Out(t, x => x * x * x * x);
			case LeanTweenType.easeInOutQuart: return InOut(t, x => x * x * x * x);
			case LeanTweenType.easeInQuint: return t * t * t * t * t;
			case LeanTweenType.easeOutQuint: return Out(t, x => x * x * x * x * x);
			case LeanTweenType.easeInOutQuint: return InOut(t, x => x * x * x * x * x);
			case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * HALF_PI);
			case LeanTweenType.easeOutSine: return Mathf.Sin(t * HALF_PI);
			case LeanTweenType.easeInOutSine: return (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
			case LeanTweenType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case LeanTweenType.easeOutBounce: return BounceOut(t);
			case LeanTweenType.easeInBack: return t * t * ((back + 1f) * t - back);
			case LeanTweenType.easeOutBack: return Out(t, x => x * x * ((back + 1f) * x - back));
			case LeanTweenType.easeOutElastic: return ElasticOut(t, overshoot);
			default: return t;
		}
	}

	private static float Out(float t, Func<float, float> easeIn) { return 1f - easeIn(1f - t); }

	private static float InOut(float t, Func<float, float> easeIn)
	{
		return t < 0.5f ? easeIn(t * 2f) / 2f : 1f - easeIn((1f - t) * 2f) / 2f;
	}

	private static float BounceOut(float t)
	{
		const float N = 7.5625f, D = 2.75f;
		if (t < 1f / D) return N * t * t;
		if (t < 2f / D) { t -= 1.5f / D; return N * t * t + 0.75f; }
		if (t < 2.5f / D) { t -= 2.25f / D; return N * t * t + 0.9375f; }
		t -= 2.625f / D;
		return N * t * t + 0.984375f;
	}

	/// <summary>A decaying spring; an amplitude (overshoot) above 1 swings further past the end.</summary>
	private static float ElasticOut(float t, float amplitude)
	{
		if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
		const float PERIOD = 0.3f;
		float a = Mathf.Max(1f, amplitude);
		float s = PERIOD / (2f * Mathf.PI) * Mathf.Asin(1f / a);
		return a * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - s) * (2f * Mathf.PI) / PERIOD) + 1f;
	}
	#endregion
}

/// <summary>LeanTween's extension methods on GameObject.</summary>
public static partial class LeanTweenExt
{
	public static LTDescr LTMove(this GameObject gameObject, Vector3 to, float time) { return LeanTween.move(gameObject, to, time); }

	public static LTDescr LTMoveLocal(this GameObject gameObject, Vector3 to, float time) { return LeanTween.moveLocal(gameObject, to, time); }

	public static LTDescr LTScale(this GameObject gameObject, Vector3 to, float time) { return LeanTween.scale(gameObject, to, time); }
}
