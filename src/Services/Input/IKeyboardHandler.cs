/*
 * Declares an object that returns its KeyboardHandler on request.
 */
using UnityEngine;

namespace Game.Services.Input {
		public interface IKeyboardHandler {

				KeyboardHandler GetKeyHandler();
		}
}
