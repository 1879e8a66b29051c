// Stand-in for the LeanTween tween asset: one running tween. LeanTween steps it each frame; it
// eases from its start value to its end value over its time, sets its target property and calls
// its callbacks. The setters return the tween so calls chain.
using System;
using UnityEngine;
using UnityEngine.UI;

public class LTDescr
{
	internal enum Kind
	{
		Value, Value2, Value3, Move, MoveX, MoveLocal, MoveLocalX, Scale,
		Alpha, Callback
	}

	private static int _nextId = 1;

	/// <summary>
	/// Each tween here gets the next number from 1 and keeps it; in LeanTween the id packs a pool
	/// slot with a reuse counter.
	/// </summary>
	public readonly int uniqueId = _nextId++;
	public int id { get { return uniqueId; } }

	internal Kind kind;
	internal GameObject target;
	internal bool hasTarget;
	internal Vector3 from;
	internal Vector3 to;
	internal bool fromSet;
	internal float time;
	internal float passed;
	internal bool started;
	internal bool ignoreTimeScale;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal LeanTweenType loopType = LeanTweenType.once;
	internal int loopCount;
	internal int direction = 1;

	internal Action<float> onUpdateFloat;
	internal Action<Vector2> onUpdateVector2;
	internal Action<Vector3> onUpdateVector3;
	internal Action onComplete;
	internal Action<object> onCompleteObject;
	internal object onCompleteParam;

	public GameObject gameObject { get { return target; } }

	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
	public LTDescr setIgnoreTimeScale(bool useUnScaledTime) { ignoreTimeScale = useUnScaledTime; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setOnComplete(Action<object> onComplete, object param) { onCompleteObject = onComplete; onCompleteParam = param; return this; }
	public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
	public LTDescr setOnUpdate(Action<Vector2> onUpdate) { onUpdateVector2 = onUpdate; return this; }
	public LTDescr setOnUpdate(Action<Vector3> onUpdate) { onUpdateVector3 = onUpdate; return this; }
	public LTDescr setFrom(float from) { return setFrom(new Vector3(from, 0f, 0f)); }
	public LTDescr setFrom(Vector3 from) { this.from = from; fromSet = true; return this; }
	public LTDescr setLoopClamp() { loopType = LeanTweenType.clamp; if (loopCount == 0) { loopCount = -1; } return this; }
	public LTDescr setLoopClamp(int loops) { loopType = LeanTweenType.clamp; loopCount = loops; return this; }
	public LTDescr setLoopPingPong() { loopType = LeanTweenType.pingPong; loopCount = -1; return this; }
	public LTDescr setLoopPingPong(int loops) { loopType = LeanTweenType.pingPong; loopCount = loops == -1 ? -1 : loops * 2; return this; }

	// The target was given and has been destroyed since.
	internal bool TargetLost { get { return hasTarget && target == null; } }

	// Reads the start value from the target, unless setFrom gave one.
	private void Init()
	{
		started = true;
		if (fromSet) { return; }
		var t = target != null ? target.transform : null;
		switch (kind)
		{
			case Kind.Move: case Kind.MoveX: from = t.position; break;
			case Kind.MoveLocal: case Kind.MoveLocalX: from = t.localPosition; break;
			case Kind.Scale: from = t.localScale; break;
			case Kind.Alpha: from = new Vector3(CurrentAlpha(), 0f, 0f); break;
		}
	}

	// Advances by dt seconds; true once the tween has finished.
	internal bool Step(float dt)
	{
		if (!started) { Init(); }

		passed += dt;
		float ratio = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
		float r = direction > 0 ? ratio : 1f - ratio;
		Apply(from + (to - from) * Ease(ease, r));

		if (ratio < 1f) { return false; }
		if (loopType == LeanTweenType.once || loopCount == 0) { return true; }
		if (loopCount > 0)
		{
			loopCount--;
			if (loopCount == 0) { return true; }
		}
		passed = 0f;
		if (loopType == LeanTweenType.pingPong) { direction = -direction; }
		return false;
	}

	internal void Complete()
	{
		if (onComplete != null) { onComplete(); }
		if (onCompleteObject != null) { onCompleteObject(onCompleteParam); }
	}

	private void Apply(Vector3 v)
	{
		var t = target != null ? target.transform : null;
		switch (kind)
		{
			case Kind.Move: t.position = v; break;
			case Kind.MoveX: t.position = new Vector3(v.x, t.position.y, t.position.z); break;
			case Kind.MoveLocal: t.localPosition = v; break;
			case Kind.MoveLocalX: t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z); break;
			case Kind.Scale: t.localScale = v; break;
			case Kind.Alpha: SetAlpha(v.x); break;
		}
		if (onUpdateFloat != null) { onUpdateFloat(v.x); }
		if (onUpdateVector2 != null) { onUpdateVector2(new Vector2(v.x, v.y)); }
		if (onUpdateVector3 != null) { onUpdateVector3(v); }
	}

	// The component already on the target (a placeholder is not asked to provide one).
	private T Existing<T>() where T : Component
	{
		var all = target.GetComponents<T>();
		return all.Length > 0 ? all[0] : null;
	}

	private float CurrentAlpha()
	{
		var g = Existing<Graphic>();
		if (g != null) { return g.color.a; }
		var sr = Existing<SpriteRenderer>();
		if (sr != null) { return sr.color.a; }
		return 1f;
	}

	private void SetAlpha(float a)
	{
		var g = Existing<Graphic>();
		if (g != null) { var c = g.color; c.a = a; g.color = c; }
		var sr = Existing<SpriteRenderer>();
		if (sr != null) { var c = sr.color; c.a = a; sr.color = c; }
	}

	internal static float Ease(LeanTweenType type, float t)
	{
		switch (type)
		{
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeOutQuad: return -t * (t - 2f);
			case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
			case LeanTweenType.easeInCubic: return t * t * t;
			case LeanTweenType.easeOutCubic: { float u = t - 1f; return u * u * u + 1f; }
			case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
			case LeanTweenType.easeInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
			case LeanTweenType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
			case LeanTweenType.easeInOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
			// Any ease type not listed above is linear in this stub, unlike LeanTween, whose other
			// curves such as back, elastic and bounce shape the motion.
			default: return t;
		}
	}
}
