/*
 * Names the range kinds. TOTAL equals 7, the number of kinds before it.
 */
using Game.Services;
using UnityEngine;

namespace Game.Session.Board
{
	public enum RangeType
	{
		Invalid = -1,
		Nav,
		UtilWater,
		UtilGas,
		UtilPower,
		UtilPhone,
		UtilCable,
		UtilHVAC,
		TOTAL
	}
}
