using UnityEngine;

namespace Game.Services.Input
{
	///
	/// This interface primarily exposes methods to react to input
	///
	public interface IInputHandler
	{
		///
		/// Called when the handler gains focus
		///
		void OnHandlerActivated();

		///
		/// Called when the handler loses focus
		///
		void OnHandlerDeactivated();

		///
		/// \brief OnTouch is called when touch input or mouse click is detected
		///
		/// \param pos
		/// \param phase
		///
		bool OnTouch( Vector2 pos, InputPhase phase );

		///
		/// \brief OnZoom is called when mouse wheel scrolled and on default zoom level enforcement
		///
		/// \param pos
		/// \param zoom
		/// \param tween
		///
		bool OnZoom( Vector2? pos, float zoom, bool tween );

		///
		/// \brief OnPan is called when mouse long-click is detected
		///
		/// \param delta
		/// \param tween
		///
		bool OnPan( Vector2 delta, bool tween );
        
		///
		/// \brief OnCancel is called when escape is pressed
		///
		bool OnCancel();
	}
}
