/*
 * Defers actions with coroutines run on Game.instance, either to the next frame or until a delay
 * in scaled game time has passed. Small mutable pair and triple structs are also defined here,
 * each built by Make.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Game.Util {
public class TimerUtil {

private static IEnumerator RunNextFrameHelper(Action action) {
  // Yielding a plain value resumes the coroutine on the next frame.
  yield return 0;
  action();
}

private static IEnumerator RunAfterTimeHelper(Action action, float seconds) {
  // WaitForSeconds counts scaled time, so with Time.timeScale at zero the action waits until time
  // runs again.
  yield return new WaitForSeconds(seconds);
  action();
}

public static void RunNextFrame(Action action) {
  // The coroutine belongs to Game.instance, so if that object is disabled or destroyed before it
  // resumes, the action never runs.
  Game.instance.StartCoroutine(RunNextFrameHelper(action));
}

public static void RunAfterTime(Action action, float seconds) {
  Game.instance.StartCoroutine(RunAfterTimeHelper(action, seconds));
}
}

	public struct Tuple<T1, T2> {
		public T1 i1;
		public T2 i2;

		public static Tuple<T1, T2> Make(T1 a, T2 b) {
			return new Tuple<T1, T2> {
				i1 = a,
				i2 = b
			};
		}
	}


	public struct Tuple<T1, T2, T3> {
		public T1 i1;
		public T2 i2;
		public T3 i3;


		public static Tuple<T1, T2, T3> Make(T1 a, T2 b, T3 c) {
			return new Tuple<T1, T2, T3> {
				i1 = a,
				i2 = b,
				i3 = c
			};
		}
	}

}
