/*
 * Keeps the stack of input handlers (input modes) and passes the input of its sources to the
 * top one. A handler gets OnHandlerActivated when it becomes the top and OnHandlerDeactivated
 * when it stops being the top. A touch that begins over the UI belongs to the UI and is not
 * passed on, nor is a wheel zoom over the UI.
 */
using System.Collections.Generic;
using MideTra.Services;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.Services.Input
{
	public class InputService : IUpdateService
	{
		private List<IInputHandler> _stack;
		private List<InputSource> _sources;
		private bool _touchOverUI;
		private float _lastInputTime;

		public float secondsSinceLastInput
		{
			get { return Time.realtimeSinceStartup - _lastInputTime; }
		}

		public void Initialize()
		{
			_stack = new List<IInputHandler>();
			_sources = new List<InputSource> { new MouseTouchSimulatorInputSource() };
			foreach (var source in _sources)
			{
				source.Initialize(this);
			}
			_lastInputTime = Time.realtimeSinceStartup;
		}

		public void Release()
		{
			Flush();
			foreach (var source in _sources)
			{
				source.Release();
			}
			_sources = null;
			_stack = null;
		}

		public void Update()
		{
			foreach (var source in _sources)
			{
				if (source.Update())
				{
					_lastInputTime = Time.realtimeSinceStartup;
				}
			}
		}

		// stack ...................................

		public IInputHandler Peek()
		{
			return _stack.Count > 0 ? _stack[_stack.Count - 1] : null;
		}

		public void Push(IInputHandler handler)
		{
			var top = Peek();
			if (top != null)
			{
				top.OnHandlerDeactivated();
			}
			_stack.Add(handler);
			handler.OnHandlerActivated();
		}

		public IInputHandler Pop()
		{
			var top = Peek();
			if (top == null)
			{
				return null;
			}
			_stack.RemoveAt(_stack.Count - 1);
			top.OnHandlerDeactivated();

			var next = Peek();
			if (next != null)
			{
				next.OnHandlerActivated();
			}
			return top;
		}

		/// <summary>
		/// Puts the handler in place of the top one (or pushes it on an empty stack); the handler
		/// below is not activated in between.
		/// </summary>
		public void Replace(IInputHandler handler)
		{
			var top = Peek();
			if (top != null)
			{
				_stack.RemoveAt(_stack.Count - 1);
				top.OnHandlerDeactivated();
			}
			_stack.Add(handler);
			handler.OnHandlerActivated();
		}

		/// <summary>
		/// Removes every handler, top first.
		/// </summary>
		public void Flush()
		{
			while (_stack.Count > 0)
			{
				var top = _stack[_stack.Count - 1];
				_stack.RemoveAt(_stack.Count - 1);
				top.OnHandlerDeactivated();
			}
		}

		// input from the sources ..................

		private static bool IsPointerOverUI()
		{
			return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
		}

		public bool OnInput(Vector2 pos, InputPhase phase)
		{
			if (phase == InputPhase.TouchBegan)
			{
				_touchOverUI = IsPointerOverUI();
			}
			if (_touchOverUI)
			{
				if (phase == InputPhase.TouchEnded)
				{
					_touchOverUI = false;
				}
				return false;
			}
			var top = Peek();
			return top != null && top.OnTouch(pos, phase);
		}

		public bool OnCancel()
		{
			var top = Peek();
			return top != null && top.OnCancel();
		}

		public bool OnPan(Vector2 delta, bool tween)
		{
			var top = Peek();
			return top != null && top.OnPan(delta, tween);
		}

		public bool OnZoom(Vector2? pos, float zoom, bool tween)
		{
			if (pos.HasValue && IsPointerOverUI())
			{
				return false;
			}
			var top = Peek();
			return top != null && top.OnZoom(pos, zoom, tween);
		}
	}
}
