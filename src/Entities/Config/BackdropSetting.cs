/*
 * Numbers the drawing layers a tower scene is made of, from the far backdrop to the cursor, and
 * the ways borders can be placed around a piece.
 */
using UnityEngine;

namespace Game.Entities.Config
{
	/// <summary>
	/// Values run without gaps from 0 to 22, giving 23 layers in all.
	/// </summary>
	public enum AnimationLayer : int
	{
		BackdropFar      = 0,
		BackdropClouds   = 1,
		BackdropBedrock  = 2,
		BackdropGround   = 3,
		BackdropRocks    = 4,
		BackdropPipe     = 5,
		RightEndcap      = 6,
		LotOverlay       = 7,
		EmptyFloor       = 8,
		LeftEndcap       = 9,
		Wallpaper        = 10,
		Grime            = 11,
		Worker           = 12,
		Deco             = 13,
		Walker           = 14,
		Foreground       = 15,
		Border           = 16,
		GridOverlay      = 17,
		FrontCloset      = 18,
		MobileCursorBG   = 19,
		MobileCursor     = 20,
		Pipes            = 21,
		Cursor           = 22
	}

	/// <summary>
	/// None is 0, so an unset BordersType field means no border.
	/// </summary>
	public enum BordersType : int
	{
		None          = 0,
		Around        = 1,
		TopBottom     = 2,
		TopBottomLeft = 3,
		Custom        = 4
	}
}
