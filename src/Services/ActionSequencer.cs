/*
 * Runs queued actions one per frame, in the order they were added (so a long start-up shows its
 * progress between steps), and runs actions asked for the next frame on that frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Services
{
	public class ActionSequencer : MideTra.Services.IUpdateService
	{
		private struct Deferred
		{
			public int frame;
			public Action action;
		}

		private Queue<Action> _queue;
		private List<Deferred> _nextframe;

		public bool IsEmpty
		{
			get { return _queue.Count == 0; }
		}

		public void Initialize()
		{
			_queue = new Queue<Action>();
			_nextframe = new List<Deferred>();
		}

		public void Release()
		{
			_queue.Clear();
			_nextframe.Clear();
		}

		/// <summary>
		/// Queues an action; each frame runs the oldest queued action.
		/// </summary>
		public void Add(Action action)
		{
			_queue.Enqueue(action);
		}

		/// <summary>
		/// Runs the action on a later frame than the current one.
		/// </summary>
		public void CallNextFrame(Action action)
		{
			_nextframe.Add(new Deferred { frame = Time.frameCount, action = action });
		}

		public void Update()
		{
			if (_nextframe.Count > 0)
			{
				int now = Time.frameCount;
				var due = _nextframe.FindAll(d => d.frame < now);
				_nextframe.RemoveAll(d => d.frame < now);
				foreach (var d in due)
				{
					d.action();
				}
			}

			if (_queue.Count > 0)
			{
				// taken off first, so a step that throws is not run again
				var step = _queue.Dequeue();
				step();
			}
		}
	}
}
