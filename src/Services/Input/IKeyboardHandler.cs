/*
 * Declares an object that returns its KeyboardHandler on request.
 */
using Game.Loader;
using UnityEngine;

namespace Game.Services.Input {
		public interface IKeyboardHandler {

				KeyboardHandler GetKeyHandler();
		}
}
