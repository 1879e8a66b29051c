/*
 * Names layout states with implicit values, from None at 0 to Movein at 5.
 */
using UnityEngine;
using Game.Session.Board;

namespace Game.Session.Assets
{
	///
	/// Enumerates layout paths.
	///
	public enum LayoutType : int
	{
		None,
		Open,
		Closed,
		Construction,
		Broken,
		Movein
	}
}
