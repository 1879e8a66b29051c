/*
 * Numbers the materials in the build, from the unit and people sheets through the backdrop to the
 * sky.
 */
using UnityEngine;
using Game.Components;
using Game.Services;
using Game.Session.Board;
using Game.Services.Settings;

namespace Game.Session.Assets
{
	///
	/// Enumerates materials in shipping build
	///
	public enum MaterialName : int
	{
		/// <summary>
		/// Mod is -1, below NONE. A check for values greater than NONE therefore leaves out both
		/// Mod and NONE.
		/// </summary>
		Mod              = -1,
		NONE             =  0,
		HDCom            =  1,
		HDRes            =  2,
		HDHotels         =  3,
		HDEvents         =  4,
		HDGrime          =  5,
		HDWalls          =  6,
		HDDecos          =  7,
		HDPeeps          =  8,
		HDPeepsRes       =  9,
		HDPeepsHotels    = 10,
		HDPeepsHotelsVIP = 11,
		HDTwoFloors      = 12,
		HDServices       = 13,
		Backdrop             = 14,
		BackdropBuildings    = 15,
		BackdropBuildingsEP1 = 16,
		Sky              = 17
	}
}
