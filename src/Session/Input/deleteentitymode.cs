/*
 * Bulldozer mode for rooms, plain floors and empty lobbies, at no cost. The first cell the player
 * acts on sets one category in _lastDeleted: units, plain floor or lobby. CanPaintAt then accepts
 * only cells of that category, so a drag across mixed cells removes one kind of thing. PaintTileAt
 * sends each accepted cell to the unit, lobby or floor routine, and each of these sets the
 * category and plays a snap sound. Confirming or cancelling through the base class resets the
 * category to None, so the next gesture chooses again.
 */
using Assets.Code.Music;
using Game.Services;
using Game.Services.Settings;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using Game.Session.Entities.Config;
using Game.Session.Sim;
using Game.Util;
using MideTra.Utils;
using UnityEngine;
using MideTra.Math;
using Game.Systems.Events;

namespace Game.Session.Input
{
	public class DeleteEntityMode : AbstractMaskingInputMode
	{
		//state
		private LastDeleted _lastDeleted;

		//ctor
		public DeleteEntityMode()
		{
			_cursortemplate = ctx.entityman.FindTemplate("floor-cursor");
		}

		//attr
		bool canDeleteFloor
		{ get { return _lastDeleted == LastDeleted.None || _lastDeleted == LastDeleted.Floor; } }
		bool canDeleteLobbies
		{ get { return _lastDeleted == LastDeleted.None || _lastDeleted == LastDeleted.Lobby; } }

		public override void GetInfoText(out string title, out string body, out bool delete)
		{
			title = Loc.Get("ui.mode.delete");
			body = string.Empty;
			delete = true;
		}

		protected override Color GetMarkerColor(bool enabled)
		{ return enabled ? Color.white : Color.gray; }

		protected override string GetMarkerAnimation(bool valid)
		{ return "delete"; }

		/// <summary>
		/// The first paint of a gesture plays the tween sound and the last plays the stop sound.
		/// Every paint in between plays a random pick from the bulldozer snap set.
		/// </summary>
		protected override UIEffectType GetPaintSound(bool start, bool end)
		{ return (start ? UIEffectType.BulldozerStart : end ? UIEffectType.BulldozerEnd : _rng.PickElement(UIEffects.BULLDOZER_SNAP)); }

		protected override void DoMouseUp(Vector2 scrpos, bool wasDragging)
		{
			//mousing up w/o drag over any entity defines the type of thing you're deleting (unit vs structure)
			//in contrast, a drag over for example a unit and flooring should only delete units,
			//even though the cursor passes over flooring as well
			if(_lastDeleted == LastDeleted.None && !wasDragging)
			{
				var cell = _grid.FindGridCell(_cursorpos);
				if(cell.hasUnit)
				{ _lastDeleted = LastDeleted.Units; }
			}

			base.DoMouseUp(scrpos,wasDragging);
		}

		protected override void DoDragStart(Vector2 pos)
		{
			//tiletracker/hoveredge: drag handler for initial mask square
			base.DoDragStart(pos);
			// The category is taken from the cell under the cursor once the mask has started. Each
			// later move calls this again only while the category is still None, so the first cell
			// that resolves it fixes it for the whole gesture.
			if(_mask.isstarted && _lastDeleted == LastDeleted.None)
			{ MarkDeleteMode(); }
		}

		protected override void DoDragMove(Vector2 scrpos, Vector2 lastpos)
		{
			//tiletracker/hoveredge: drag handler for mask square growth
			base.DoDragMove(scrpos, lastpos);
			if(_mask.isstarted && _lastDeleted == LastDeleted.None)
			{ MarkDeleteMode(); }
		}

		protected override void CancelPayAndPaint()
		{
			//clear last delete
			base.CancelPayAndPaint();
			// Reset after the base class finishes so the next gesture starts with no category.
			_lastDeleted = LastDeleted.None;
		}

		protected override void ConfirmPayAndPaint()
		{
			//clear last delete
			base.ConfirmPayAndPaint();
			// Reset after the base class finishes so the next gesture starts with no category.
			_lastDeleted = LastDeleted.None;
		}

		//utils
		void MarkDeleteMode()
		{
			// A unit takes priority over the floor under it, and floor is split by whether it is
			// lobby. Examples: a unit standing on lobby floor gives Units; an empty cell with no
			// floor leaves None, so nothing can be painted in that gesture.
			var cursorgrid = _grid.FindGridCell(_cursorpos);
			_lastDeleted = LastDeleted.None;
			if(cursorgrid.hasUnit)
			{ _lastDeleted = LastDeleted.Units; }
			else if(cursorgrid.hasFloor && !cursorgrid.hasLobby && !cursorgrid.hasUnit)
			{ _lastDeleted = LastDeleted.Floor; }
			else if(cursorgrid.hasFloor && cursorgrid.hasLobby && !cursorgrid.hasUnit)
			{ _lastDeleted = LastDeleted.Lobby; }

			//When you delete a unit on the grid, we go directly into remove mode
			if(_lastDeleted == LastDeleted.Units)
			{ TryPaint(false); }
		}

		/// <summary>
		/// Deleting is free, so every cell costs 0.
		/// </summary>
		protected override Money GetCostAt(GridPos gridpos)
		{ return 0; }

		protected override bool CanPaintAt(GridPos gridpos)
		{
			var cell = _grid.FindGridCell(gridpos);
			// Lobby cells are accepted only when the whole lobby, found from its bottom cell, is
			// empty. None and any other value accept nothing.
			switch(_lastDeleted)
			{
				case LastDeleted.Units:
					return cell.hasUnit;
				case LastDeleted.Floor:
					return cell.hasFloor && !cell.hasUnit && !cell.hasLobby;
				case LastDeleted.Lobby:
					return cell.hasFloor && cell.hasLobby && LobbyUtil.LobbyEmpty(LobbyUtil.FindLobbyBottom(cell));
				default:
					return false;
			}
		}

		protected override void PaintTileAt(GridPos gridpos)
		{
			var cell = _grid.FindGridCell(gridpos);
			// Cells are dispatched in a fixed order: unit first, then lobby, then bare floor. A
			// lobby cell is passed on as its lobby's bottom cell.
			if(cell.hasUnit)
			{
				//right now you can only bulldoze units if you drag over them,
				//it's disallowed at the outset in DoMouseUp()/MarkDeleteMode()
				ProcessRemoveUnit(cell);
			}
			else if(cell.hasLobby)
			{
				ProcessUnwriteLobby(LobbyUtil.FindLobbyBottom(cell));
			}
			else if(!cell.hasUnit && !cell.hasLobby)
			{
				ProcessRemoveFloor(cell);
			}
		}

		protected override string GetFailedPaintExplanation()
		{
			// Hints can stack. For example, a lobby cell without a unit adds only the lobby hint,
			// while an empty cell adds the nothing-to-delete hint. The pooled builder goes back to
			// the pool through ProduceValueAndFree.
			var sb = StringBuilderPool.Instance.Allocate();

			if(!_grid.IsGridPosValid(_cursorpos))
			{ sb.AppendLine(Loc.Get("ui.mohint.deleteinvalidpos")); }

			var cell = _grid.FindGridCell(_cursorpos);
			if(cell.hasLobby)
			{ sb.AppendLine(Loc.Get("ui.mohint.deleteinlobby")); }
			if(!cell.hasFloor && !cell.hasUnit)
			{ sb.AppendLine(Loc.Get("ui.mohint.deletenothing")); }

			return StringBuilderPool.Instance.ProduceValueAndFree(sb);
		}

		/// <summary>
		/// The steps run in this order: the wallpaper is cleared and the wall entity is marked
		/// unbuilt, then the floor is cleared from the grid, then any removable pipes at the
		/// position are taken out. The destroyed event is sent last, once the board reflects the
		/// removal.
		/// </summary>
		protected void ProcessRemoveFloor(GridCell cell)
		{
			//1. clear wallpaper
			{
				Entity identity = ctx.entityman.Find(cell.wallId);
				identity.components.floor.ClearWallpaper();
				identity.data.placement.isbuilt = false;
			}
			
			//2. remove flooring from grid
			ctx.board.grid.ClearFloor(cell, false);

			//3a. remove from board, pipes
			ctx.sim.infra.DoRemoveAllPipesWeCan(cell.pos);

			//3b. cash finalized now
			ctx.events.Send(GameEventType.EntityAfterDestroyedByPlayer, 0, cell.pos);

			_lastDeleted = LastDeleted.Floor;

			PlayPaintSound(true);
		}

		void ProcessUnwriteLobby(GridCell cell)
		{
			// Emptiness is checked again at paint time. If the lobby is not empty, a message box
			// opens instead, and closing it cancels the whole gesture through CancelPayAndPaint,
			// which also clears the category.
			if(LobbyUtil.LobbyEmpty(cell))
			{
				LobbyUtil.UnwriteLobby(cell);

				_lastDeleted = LastDeleted.Lobby;

				PlayPaintSound(true);
			}
			//do not successfully paint, notify player that surrounding lobby must be empty
			else
			{
				ShowBoxWithMessage(Loc.Get("ui.mohint.deleteinlobby"),
					CancelPayAndPaint);
			}
		}

		//requires grid
		protected void ProcessRemoveUnit(GridCell cell)
		{
			//fetch the entity occupying this cell
			var pos = cell.pos;
			var eid = cell.unitId;
			Entity entity = ctx.entityman.Find(eid);
			// A cell whose unit can't be resolved logs a warning and returns. The category is not
			// changed and no sound plays.
			if (entity == null || entity.components.placement == null)
			{
				Logger.Warning("Missing entity in grid position " + pos);
				return;
			}

			_lastDeleted = LastDeleted.Units;

			//setup prelude for lobby destruction
			var lobbytype = entity.config.unit.lobbytype;
			// Whether the unit sits in a lobby is read from its config before DeleteEntity runs.
			var lobbyentity = lobbytype == LobbyType.InLobby;
			
			//perform the deletion
			if(entity.components.placement.DeleteEntity(false))
			{
				//cleanup for lobby destruction
				if(lobbyentity)
				{
					// After an in-lobby unit is removed, the neighbours at offsets -1 and 1 are
					// updated with the default floor type.
					LobbyUtil.MaybeUpdateNeighbors(cell, -1, true, FloorType.Default);
					LobbyUtil.MaybeUpdateNeighbors(cell, 1, true, FloorType.Default);
				}

				PlayPaintSound(true);
			}
		}

		//types
		private enum LastDeleted
		{
			/// <summary>
			/// None means no category has been chosen for the current gesture yet.
			/// </summary>
			None = 0,
			Units = 1,
			Floor = 2,
			Lobby = 3,
		}
	}
}
