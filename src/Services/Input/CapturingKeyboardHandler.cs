/*
 * A keyboard handler with no keys of its own that, while its test says it is capturing (a text
 * field has focus), stops every key from reaching the handlers below it.
 */
using System;
using System.Collections.Generic;

namespace Game.Services.Input
{
	public class CapturingKeyboardHandler : KeyboardHandler
	{
		private Func<bool> _isCapturing;
		private List<KeyInput> _handlers = new List<KeyInput>();

		public CapturingKeyboardHandler(Func<bool> isCapturing)
		{
			_isCapturing = isCapturing;
		}

		public override Priority priority
		{
			get { return Priority.HighestModalDialog; }
		}

		public override List<KeyInput> keyhandlers
		{
			get { return _handlers; }
		}

		public override Fallthrough fallthrough
		{
			get { return (_isCapturing != null && _isCapturing()) ? Fallthrough.Never : Fallthrough.Always; }
		}

		public override void Reset()
		{
			_isCapturing = null;
			_handlers = new List<KeyInput>();
		}
	}
}
