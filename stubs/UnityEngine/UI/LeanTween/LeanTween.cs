// Stand-in for the LeanTween tween asset: starts, finds and cancels tweens. The running tweens
// are stepped once a frame by a hidden runner object (made again when the scene has lost it),
// by Time.deltaTime, or Time.unscaledDeltaTime for tweens that ignore the time scale. A finished
// tween leaves the list before its onComplete runs.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
	private class Runner : MonoBehaviour
	{
		void Update()
		{
			LeanTween.update();
		}
	}

	private static readonly List<LTDescr> _tweens = new List<LTDescr>();
	private static Runner _runner;
	private static List<GameObject> _runnerScene;
	private static int _lastFrame = -1;

	// A runner lost with its scene (destroyed, or dropped by EngineLoop.Reset) takes the old
	// scene's tweens with it.
	private static void EnsureRunner()
	{
		if (_runner != null && ReferenceEquals(_runnerScene, Scene.objects)) { return; }
		_tweens.Clear();
		_lastFrame = -1;
		_runnerScene = Scene.objects;
		var go = new GameObject("~LeanTween");
		go.hideFlags = HideFlags.HideAndDontSave;
		UnityEngine.Object.DontDestroyOnLoad(go);
		_runner = go.AddComponent<Runner>();
	}

	private static LTDescr Push(LTDescr.Kind kind, GameObject target, Vector3 to, float time)
	{
		EnsureRunner();
		var d = new LTDescr { kind = kind, target = target, hasTarget = !ReferenceEquals(target, null), to = to, time = time };
		_tweens.Add(d);
		return d;
	}

	// Steps every running tween by one frame (once per frame).
	public static void update()
	{
		if (_lastFrame == Time.frameCount) { return; }
		_lastFrame = Time.frameCount;
		foreach (var d in _tweens.ToArray())
		{
			if (!_tweens.Contains(d)) { continue; }
			if (d.TargetLost) { _tweens.Remove(d); continue; }
			if (d.Step(d.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime))
			{
				_tweens.Remove(d);
				d.Complete();
			}
		}
	}

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
	}

	public static LTDescr value(GameObject gameObject, Action<Vector2> callOnUpdate, Vector2 from, Vector2 to, float time)
	{
		return Push(LTDescr.Kind.Value2, gameObject, new Vector3(to.x, to.y, 0f), time).setFrom(new Vector3(from.x, from.y, 0f)).setOnUpdate(callOnUpdate);
	}

	public static LTDescr value(GameObject gameObject, Action<Vector3> callOnUpdate, Vector3 from, Vector3 to, float time)
	{
		return Push(LTDescr.Kind.Value3, gameObject, to, time).setFrom(from).setOnUpdate(callOnUpdate);
	}

	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		return Push(LTDescr.Kind.Value, gameObject, new Vector3(to, 0f, 0f), time).setFrom(from);
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		return Push(LTDescr.Kind.Move, gameObject, to, time);
	}

	public static LTDescr moveX(GameObject gameObject, float to, float time)
	{
		return Push(LTDescr.Kind.MoveX, gameObject, new Vector3(to, 0f, 0f), time);
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		return Push(LTDescr.Kind.MoveLocal, gameObject, to, time);
	}

	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		return Push(LTDescr.Kind.MoveLocalX, gameObject, new Vector3(to, 0f, 0f), time);
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		return Push(LTDescr.Kind.Scale, gameObject, to, time);
	}

	// The alpha of the object's Graphic (UI) or SpriteRenderer.
	public static LTDescr alpha(GameObject gameObject, float to, float time)
	{
		return Push(LTDescr.Kind.Alpha, gameObject, new Vector3(to, 0f, 0f), time);
	}

	public static LTDescr alpha(RectTransform rectTrans, float to, float time)
	{
		return alpha(rectTrans.gameObject, to, time);
	}

	// Calls the callback once the delay has passed.
	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		return delayedCall(null, delayTime, callback);
	}

	public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
	{
		return Push(LTDescr.Kind.Callback, gameObject, Vector3.zero, delayTime).setOnComplete(callback);
	}

	public static bool isTweening(GameObject gameObject)
	{
		return _tweens.Exists(d => !d.TargetLost && d.hasTarget && d.target == gameObject);
	}

	public static bool isTweening(RectTransform rect)
	{
		return isTweening(rect.gameObject);
	}

	public static bool isTweening(int uniqueId)
	{
		return _tweens.Exists(d => d.uniqueId == uniqueId);
	}

	public static void cancel(GameObject gameObject)
	{
		cancel(gameObject, false);
	}

	public static void cancel(GameObject gameObject, bool callOnComplete)
	{
		foreach (var d in _tweens.FindAll(d => d.hasTarget && d.target == gameObject))
		{
			_tweens.Remove(d);
			if (callOnComplete) { d.Complete(); }
		}
	}

	public static void cancel(RectTransform rect)
	{
		cancel(rect.gameObject, false);
	}

	public static void cancel(int uniqueId)
	{
		_tweens.RemoveAll(d => d.uniqueId == uniqueId);
	}
}
