// Stands in for LeanTween's LTDescr: one running tween (or delayed call) and its chained settings.
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class LTDescr
{
	internal enum Kind { Delayed, Value, Alpha, AlphaCanvas, Color, TextColor, Move, MoveAnchored, MoveAnchoredY, MoveLocal, MoveLocalX, MoveLocalY, Scale }

	private enum Loop { Once, Clamp, PingPong }

	internal readonly Kind m_kind;
	internal readonly GameObject m_target;
	internal readonly bool m_hasTarget;
	internal RectTransform m_rect;
	internal CanvasGroup m_canvas;
	internal Vector3 m_from, m_to;
	internal Color m_fromColor, m_toColor;
	internal bool m_hasFrom;
	internal Action<float> m_onUpdate;
	internal Action m_onComplete;
	internal Action<object> m_onCompleteObject;
	internal bool m_cancelled;

	private readonly float m_time;
	private float m_delay;
	private float m_passed;
	private bool m_started;
	private LeanTweenType m_ease = LeanTweenType.linear;
	private AnimationCurve m_curve;
	private float m_overshoot = 1f;
	private bool m_recursive = true;
	private object m_onCompleteParam;
	private Loop m_loop = Loop.Once;
	private int m_loopsLeft;		// < 0: for ever
	private bool m_backwards;

	internal LTDescr(Kind kind, GameObject target, float time)
	{
		m_kind = kind;
		m_target = target;
		m_hasTarget = (object)target != null;
		m_time = Mathf.Max(0f, time);
	}

	#region Settings
	public LTDescr setEase(LeanTweenType easeType) { m_ease = easeType; m_curve = null; return this; }

	public LTDescr setEase(AnimationCurve easeCurve) { m_curve = easeCurve; return this; }

	public LTDescr setEaseInQuad() { return setEase(LeanTweenType.easeInQuad); }
	public LTDescr setEaseOutQuad() { return setEase(LeanTweenType.easeOutQuad); }
	public LTDescr setEaseInSine() { return setEase(LeanTweenType.easeInSine); }
	public LTDescr setEaseOutSine() { return setEase(LeanTweenType.easeOutSine); }
	public LTDescr setEaseInOutSine() { return setEase(LeanTweenType.easeInOutSine); }
	public LTDescr setEaseOutBounce() { return setEase(LeanTweenType.easeOutBounce); }
	public LTDescr setEaseOutBack() { return setEase(LeanTweenType.easeOutBack); }
	public LTDescr setEaseOutElastic() { return setEase(LeanTweenType.easeOutElastic); }

	/// <summary>How far back and elastic easings swing past their end (1 is the usual swing).</summary>
	public LTDescr setOvershoot(float overshoot) { m_overshoot = overshoot; return this; }

	public LTDescr setDelay(float delay) { m_delay = delay; return this; }

	public LTDescr setFrom(float from) { return setFrom(new Vector3(from, 0f, 0f)); }

	public LTDescr setFrom(Vector3 from) { m_from = from; m_hasFrom = true; return this; }

	/// <summary>Whether alpha also fades the graphics of the children (the default).</summary>
	public LTDescr setRecursive(bool useRecursion) { m_recursive = useRecursion; return this; }

	public LTDescr setOnComplete(Action onComplete) { m_onComplete = onComplete; m_onCompleteObject = null; return this; }

	public LTDescr setOnCompleteParam(object onCompleteParam) { m_onCompleteParam = onCompleteParam; return this; }

	/// <summary>Goes to the end and back, loops times (for ever when none is given); completes after the last return.</summary>
	public LTDescr setLoopPingPong(int loops = -1) { m_loop = Loop.PingPong; m_loopsLeft = loops <= 0 ? -1 : loops; return this; }

	/// <summary>Starts again from the beginning each time it reaches the end, for ever.</summary>
	public LTDescr setLoopClamp() { m_loop = Loop.Clamp; m_loopsLeft = -1; return this; }
	#endregion

	/// <summary>Advances the tween by dt seconds; true when it is over (finished, or its object is gone).</summary>
	internal bool Tick(float dt)
	{
		if (m_hasTarget && m_target == null) return true;
		if (m_delay > 0f)
		{
			m_delay -= dt;
			if (m_delay > 0f) return false;
			dt = -m_delay;
		}
		if (!m_started)
		{
			m_started = true;
			if (!m_hasFrom) CaptureFrom();
		}
		m_passed += dt;
		if (m_time > 0f && m_passed < m_time)
		{
			float ratio = m_passed / m_time;
			Apply(m_backwards ? 1f - ratio : ratio);
			return false;
		}
		Apply(m_backwards ? 0f : 1f);
		if (m_loop != Loop.Once && m_time > 0f)
		{
			m_passed -= m_time;
			if (m_loop == Loop.PingPong)
			{
				m_backwards = !m_backwards;
				if (m_backwards || m_loopsLeft < 0 || --m_loopsLeft > 0) return false;
			}
			else return false;
		}
		m_cancelled = true;	// over: dropped even if its callback throws
		if (m_onComplete != null) m_onComplete();
		else if (m_onCompleteObject != null) m_onCompleteObject(m_onCompleteParam);
		return true;
	}

	private float Eased(float ratio)
	{
		if (m_curve != null) return m_curve.Evaluate(ratio);
		return LeanTween.Ease(m_ease, ratio, m_overshoot);
	}

	private void CaptureFrom()
	{
		Transform t = m_hasTarget ? m_target.transform : null;
		switch (m_kind)
		{
			case Kind.Alpha: { Graphic g = FirstGraphic(); m_from = new Vector3(g != null ? g.color.a : 1f, 0f, 0f); break; }
			case Kind.AlphaCanvas: m_from = new Vector3(m_canvas.alpha, 0f, 0f); break;
			case Kind.Color: m_fromColor = m_rect.GetComponent<Graphic>() != null ? m_rect.GetComponent<Graphic>().color : m_toColor; break;
			case Kind.TextColor: m_fromColor = m_rect.GetComponent<Text>() != null ? m_rect.GetComponent<Text>().color : m_toColor; break;
			case Kind.Move: m_from = t.position; break;
			case Kind.MoveAnchored: m_from = m_rect.anchoredPosition; break;
			case Kind.MoveAnchoredY: m_from = new Vector3(m_rect.anchoredPosition.y, 0f, 0f); break;
			case Kind.MoveLocal: m_from = t.localPosition; break;
			case Kind.MoveLocalX: m_from = new Vector3(t.localPosition.x, 0f, 0f); break;
			case Kind.MoveLocalY: m_from = new Vector3(t.localPosition.y, 0f, 0f); break;
			case Kind.Scale: m_from = t.localScale; break;
		}
	}

	private void Apply(float ratio)
	{
		if (m_kind == Kind.Delayed) return;
		float e = Eased(ratio);
		Vector3 v = m_from + (m_to - m_from) * e;
		Transform t = m_hasTarget ? m_target.transform : null;
		switch (m_kind)
		{
			case Kind.Value: if (m_onUpdate != null) m_onUpdate(v.x); break;
			case Kind.Alpha:
				foreach (Graphic g in m_recursive ? m_rect.GetComponentsInChildren<Graphic>() : m_rect.GetComponents<Graphic>())
				{
					Color c = g.color;
					g.color = new Color(c.r, c.g, c.b, v.x);
				}
				break;
			case Kind.AlphaCanvas: m_canvas.alpha = v.x; break;
			case Kind.Color: { Graphic g = m_rect.GetComponent<Graphic>(); if (g != null) g.color = Color.LerpUnclamped(m_fromColor, m_toColor, e); break; }
			case Kind.TextColor: { Text text = m_rect.GetComponent<Text>(); if (text != null) text.color = Color.LerpUnclamped(m_fromColor, m_toColor, e); break; }
			case Kind.Move: t.position = v; break;
			// Only x and y are set, so the z of the target is dropped. LeanTween's move on a
			// RectTransform sets anchoredPosition3D instead.
			case Kind.MoveAnchored: m_rect.anchoredPosition = new Vector2(v.x, v.y); break;
			case Kind.MoveAnchoredY: m_rect.anchoredPosition = new Vector2(m_rect.anchoredPosition.x, v.x); break;
			case Kind.MoveLocal: t.localPosition = v; break;
			case Kind.MoveLocalX: { Vector3 p = t.localPosition; t.localPosition = new Vector3(v.x, p.y, p.z); break; }
			case Kind.MoveLocalY: { Vector3 p = t.localPosition; t.localPosition = new Vector3(p.x, v.x, p.z); break; }
			case Kind.Scale: t.localScale = v; break;
		}
	}

	private Graphic FirstGraphic()
	{
		Graphic g = m_rect.GetComponent<Graphic>();
		if (g == null && m_recursive) g = m_rect.GetComponentInChildren<Graphic>();
		return g;
	}
}
