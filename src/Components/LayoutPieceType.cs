/*
 * Separates layout pieces into ordinary layout, grime and border pieces. The ordinary piece is 0,
 * so it is the default.
 */
using Game.Services;
using Game.Services.Settings;
using Game.Session.Assets;
using UnityEngine;
using Game.Session.Board;
using Game.Services.Input;
using Game.Session.Entities.Components;

namespace Game.Components {
	public enum LayoutPieceType
	{
		LayoutPiece = 0,
		GrimePiece  = 1,
		BorderPiece = 2,
	}
}
