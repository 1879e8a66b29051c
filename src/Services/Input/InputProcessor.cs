/*
 * Defines the input enums: the phase of a touch or click, the device button pressed, and named key
 * actions.
 */
using UnityEngine;

namespace Game.Services.Input
{
    ///
    /// \brief Data type representing the phase in which various input devices are.
    ///
    public enum InputPhase {
        /// <summary>
        /// None is 0, so it is the default phase before any touch begins.
        /// </summary>
        None = 0,
        TouchBegan = 1,
        TouchMoved = 2,
        TouchEnded = 3
    }

    ///
    /// \brief Data type representing the button of an input device.
    ///
    public enum InputButton {
        None = 0,
        Left = 1,
        Right = 2,
        Middle = 3,
        Wheel = 4
    }

    /// <summary>
    /// Values are grouped by tens: interface and save actions at 2 to 4, speed at 10 to 12 and
    /// camera moves at 20 to 25.
    /// </summary>
    public enum KeyAction {
        None 					= 0,
        HideUI 					= 2,
        ShowGround              = 3,
        Quicksave 				= 4,
		SpeedPauseToggle		= 10,
		SpeedStandard			= 11,
		SpeedFast				= 12,
        CameraUp 				= 20,
        CameraDown 				= 21,
        CameraLeft 				= 22,
        CameraRight 			= 23,
        CameraZoomIn 			= 24,
        CameraZoomOut 			= 25,
        /// <summary>
        /// Each Snap action is its plain camera action plus 10; for example, CameraUp 20 pairs with
        /// CameraUpSnap 30.
        /// </summary>
        CameraUpSnap 			= 30,
        CameraDownSnap 			= 31,
        CameraLeftSnap 			= 32,
        CameraRightSnap         = 33,
		CameraZoomInSnap        = 34,
		CameraZoomOutSnap       = 35
    }
}
