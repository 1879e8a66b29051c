/*
 * Tracks where an entity sits on the board grid and drives its construction, removal, relocation
 * and breakage. Every move goes through MoveHelper into RemoveAndInsert, which keeps the grid
 * footprint, the inserted flag and the peep position map in step with the stored grid and world
 * positions. StartBuilding either marks the entity built and fires the finish event at once, or
 * queues a support task; FinishBuilding completes the queued path. Both paths refresh the
 * construction visuals and clear wallpaper. Update rolls for breakage whenever the clock crosses
 * an hour of day derived from the entity id. While the entity is broken, Update also queues a
 * repair task at a throttled rate if none is pending.
 */
using UnityEngine;
using Game.UI;
using Game.Session.Assets;
using Game.Session.Board;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Session.Sim;
using Game.Systems;
using Game.Systems.Events;
using Game.UI.Popups;
using Game.UI.Session.HUD;
using Game.UI.Session;
using Game.Util;
using MideTra.Math;

namespace Game.Session.Entities.Components
{
	public class PlacementComponent : BaseComponent
	{
		/// <summary>
		/// Upper bound on build hours while any tutorial runs; StartBuilding takes the smaller of
		/// this and the configured hours.
		/// </summary>
		private const float TUTORIAL_CONSTR_HOURS = 0.1f;
		private const string CONSTRUCTION_ANIMATION = "construction";
		private const string BROKEN_ANIMATION = "broken";
		/// <summary>
		/// Minimum gap between repair checks in Update, equal to four calendar hours of simulated
		/// time.
		/// </summary>
		private readonly float REPAIR_CHECK_FREQ_SECONDS = 4 * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR;

		/// <summary>
		/// Hour of day at which this entity rolls for breakage: a hash of the entity id scaled by
		/// 24, so entities roll at different hours. It is recomputed on add rather than saved.
		/// </summary>
		private float _breakageHour;
		/// <summary>
		/// Sim time after which the next repair check may run. Starting at zero lets the first
		/// check happen on the first Update in which the entity is broken.
		/// </summary>
		private float _nextUpdateTs = 0f;
		private bool _tryToRepairEnabled;
		
		#region convenience
		
		public PlacementConfig config			{ get { return _baseConfig as PlacementConfig; } }
		public PlacementData data				{ get { return _entity.data.placement; } }
		
		#endregion
		#region lifecycle

		public override void OnAfterEntityAdded(bool loaded)
		{
			base.OnAfterEntityAdded(loaded);
			// Uses a fixed hash input, so the same entity gets the same breakage hour every time
			// it is added, including after loading.
			_breakageHour = entity.components.ident.ConvertIdToHashFloat(123) * 24f;
			if (loaded)
			{
				// just in case we get saved in weird spot, fix it up
				_entity.components.sprite.MoveAnimation( _entity.data.placement.worldpos );
                // noop unless it's a wallpaper type or wall
                if (NeedsToBeBuilt())
                {
                    RefreshBuiltVisuals(); // doesn't really animate, just sets cutoff
                }
			}
			// The repair flag is rebuilt from the saved broken state, so a broken entity loaded
			// from a save goes on requesting repairs.
			_tryToRepairEnabled = data.broken;
			// Brings the broken layout and the smoke and spark effects in line with the current
			// data, whether loaded or new.
			UpdateBrokenVisuals();
		}
		
		public void Update(){
			if (Game.ctx.clock.DidLastFrameCrossHourOfDay(_breakageHour)) {
				TryBreakStuff();
			}
			// Needs both the flag and the live broken state. After Unbreak the flag stays set, but
			// no check runs until the entity breaks again.
			if (_tryToRepairEnabled && IsBroken && Game.ctx.clock.elapsedSimSeconds > _nextUpdateTs) {
				// The next check time is set before queuing, so a pending repair task is not
				// re-tested on every Update.
				_nextUpdateTs = Game.ctx.clock.elapsedSimSeconds + REPAIR_CHECK_FREQ_SECONDS;
				TryAddRepairTask();
			}
        }		
		
		#endregion
		#region things you can do with placement

		/// <summary>
		/// The world position becomes the cell's world position exactly, then goes through the same
		/// compare-and-reinsert path as MoveWorld.
		/// </summary>
		public void MoveGrid(GridPos gridpos)
		{			
			WorldPos worldpos = Game.ctx.board.grid.GridPosToWorldPos(gridpos);

			MoveHelper(gridpos, worldpos);
		}

		/// <summary>
		/// Keeps the free world position and derives the cell that contains it.
		/// </summary>
		public void MoveWorld(WorldPos worldpos)
		{
			GridPos gridpos = Game.ctx.board.grid.WorldPosToGridPos(worldpos);

			MoveHelper(gridpos, worldpos);
		}

		private void MoveHelper(GridPos gridpos, WorldPos worldpos)
		{
			// compare to existing position
			PlacementData placement = _entity.data.placement;
			// A change in either position triggers a reinsert. For example, a world move inside
			// the same cell still updates the world position and the peep map.
			bool gridMoved = gridpos.x != placement.gridpos.x || gridpos.y != placement.gridpos.y;
			bool worldMoved = worldpos.x != placement.worldpos.x || worldpos.y != placement.worldpos.y;
			bool movement = gridMoved || worldMoved;
			if (!movement) {
				return;
			}

			// remove and insert
			RemoveAndInsert(true, true, gridpos, worldpos, false);

			// move visual
			_entity.components.sprite.MoveAnimation( placement.worldpos );
		}

		/// <summary>
		/// Returns true with the stored position only when the entity is inserted in the grid.
		/// Otherwise it gives the sprite's animation position and returns false, so callers can
		/// tell the value is only approximate.
		/// </summary>
		public bool GetWorldPosition(out WorldPos pos)
		{
			if (entity.data.placement.inserted)
			{
				pos = entity.data.placement.worldpos;
				return true;
			}

			pos = entity.components.sprite.GetAnimationPosition();
			return false;
		}

		/// <summary>
		/// Drops the animation fallback: null whenever the entity is not inserted.
		/// </summary>
		public WorldPos? GetWorldPosition()
		{
			WorldPos pos;
			return GetWorldPosition(out pos) ? (WorldPos?)pos : (WorldPos?)null;
		}

		public GridPos GetGridPosition()
		{
			return (GridPos)GetGridPosition(true);
		}

		/// <summary>
		/// Without the fallback, an entity that is not inserted yields null.
		/// </summary>
		public GridPos? GetGridPosition(bool fallbackOnAnimationPosition)
		{
			if (entity.data.placement.inserted)
			{
				return entity.data.placement.gridpos;
			}

			if (fallbackOnAnimationPosition)
			{
				return Game.ctx.board.grid.WorldPosToGridPos( entity.components.sprite.GetAnimationPosition() );			
			}
			return null;
		}
		
		public GridPosF GetFootprintCenter(bool snaptofloor = true)
		{
			GridPosF unused;
			GetFootprintCenter(out unused, snaptofloor);
			return unused;
		}

		public bool GetFootprintCenter(out GridPosF pos, bool snaptofloor = true)
		{
			GridPos size = entity.config.placement.size;
			// X is offset by half the footprint width. Y is offset by zero when snapping to the
			// floor and by half the height otherwise. For a 4x2 footprint the offset is (2,0)
			// snapped or (2,1) unsnapped.
			GridPosF offset = new GridPosF(size.x * 0.5f, size.y * ( snaptofloor ? 0f : 0.5f ));

			if (entity.data.placement.inserted)
			{
				pos = offset.Add( entity.data.placement.gridpos );
				return true;
			}
			
			// fallback to animation position: put center at peep position
			GridPosF gridposf = Game.ctx.board.grid.WorldPosToGridPosFSnapping( entity.components.sprite.GetAnimationPosition() );
			pos = offset.Add( gridposf );
			return false;
		}

        public void ForEachFootprintPosition(Grid.GridPosFn proc, bool validateInsideGrid = false)
        {
            // Uses only the stored grid position, so an entity that is not inserted logs a warning
            // and visits no cells.
            var gridpos = GetGridPosition(false);
            if (gridpos == null)
            {
                Logger.Warning("Failed to iterate over footprint of " + entity.GetUniqueName());
                return;
            }
            
            var grid = Game.ctx.board.grid;
            config.ForEachFootprintPosition(grid, gridpos.Value, proc, validateInsideGrid);
        }

		public bool IsEntireFootprintInsideGrid(GridPos gridpos)
		{
			var grid = Game.ctx.board.grid;
			bool valid = true;
			_entity.config.placement.ForEachFootprintPosition(grid, gridpos, (GridPos pos) => 
			{
				// Once any cell is invalid, valid stays false and the short-circuit skips later
				// validity tests, though the iteration itself continues.
				valid = valid && grid.IsGridPosValid(pos);
			});
			return valid;
		}

		#endregion
		#region things you can do with storage

		public void Insert(GridPos gridpos)
		{
			// Passes remove as false, so any previous footprint is left untouched.
			RemoveAndInsert(false, true, gridpos, Game.ctx.board.grid.GridPosToWorldPos(gridpos), false);
		}

		public void Remove(bool shutdown)
		{
			// Clears the footprint and writes nothing new. The shutdown flag is passed on to the
			// grid removal.
			RemoveAndInsert(true, false, PlacementData.INVALID_GRID_POS, PlacementData.INVALID_POS_VECTOR, shutdown);
		}

		/// <summary>
		/// The old world position and invalid flag are captured first because the insert step
		/// overwrites the placement data, yet the peep map move still needs the old location.
		/// </summary>
		private void RemoveAndInsert(bool remove, bool insert, GridPos gridpos, WorldPos worldpos, bool shutdown)
		{
			var grid = Game.ctx.board.grid;

			// get the old state for the map op
			PlacementData placement = _entity.data.placement;
			WorldPos oldworldpos = placement.worldpos;
			bool oldInvalid = placement.invalidpos;

			// Removal uses the grid position still stored from the last insert, before the insert
			// step replaces it.
			if (remove && config.insertinmap && !_entity.data.placement.invalidpos) {
				placement.inserted = false;
				grid.DoRemoveFromFootprint(placement.gridpos, _entity, shutdown);
			}
			
			if (insert) {
				placement.gridpos = gridpos;
				// With snapping on, the requested world position is ignored in favour of the
				// cell's world position.
				placement.worldpos = config.snap ? grid.GridPosToWorldPos(gridpos) : worldpos;
			
				if (config.insertinmap && !_entity.data.placement.invalidpos) {
					grid.DoInsertIntoFootprint(placement.gridpos, _entity);
					placement.inserted = true;
				}
			}

			// update browse map
			if (config.usepeepmap)
			{
				// A null old or new position lets the peep map handle a pure add or a pure
				// removal. Insert, for example, passes a null old position because remove is
				// false.
				GridPosF? oldgridposf = null;
				GridPosF? newgridposf = null;
				if (remove && !oldInvalid)
					oldgridposf = grid.WorldPosToGridPosFSnapping(oldworldpos);
				if (insert && !placement.invalidpos)
					newgridposf = grid.WorldPosToGridPosFSnapping(placement.worldpos);
				Game.ctx.board.peeppos.MovePeep(entity, oldgridposf, newgridposf);
			}
		}

		#endregion
		#region building

		public void StartBuilding(bool instant)
		{
			// if instant, set built flag right away and fire event
			if ( _entity.components.layoutswitcher != null )
			{
				// The layout is picked for the current grid position before the build is started
				// or queued.
				_entity.components.layoutswitcher.SelectLayout(_entity.data.placement.gridpos);
			}
			
			// floors aren't part of the matrix, they're done right away
			if (instant || Game.serv.globals.settings.cheats.forceinstantbuild) 
			{
				_entity.data.placement.isbuilt = true;
				Game.ctx.events.Send(GameEventType.EntityConstructionFinish, _entity.id);
			}
			else 
			{
				// Entities with a floor component get a wall-build task; all others get a general
				// build task.
				SupportTaskType type = _entity.components.floor != null ? SupportTaskType.TaskBuildWall : SupportTaskType.TaskBuild;
				float buildhours = _entity.config.placement.buildhours;
				if ( Game.serv.tutorial.IsAnyRunning )
				{
					// For example, 8 configured build hours become 0.1 while a tutorial runs.
					buildhours = System.Math.Min( buildhours, TUTORIAL_CONSTR_HOURS );
				}
				
				Game.ctx.sim.support.AddNewTask(type, entity.id, buildhours);
			}

			MaybeClearWallpaper();
			// Deletes any navigation override at this position while the entity is being built;
			// DeleteEntity restores it later.
			MaybeHandleNav( config, _entity.data.placement.gridpos, true );

            // if we're already built, appear built right away (e.g. walls looks broken in common case)
            RefreshBuiltVisuals();
        }

		/// <summary>
		/// Takes the config and position as arguments, so DeleteEntity can pass values captured
		/// before the entity is destroyed. Does nothing when there is no override.
		/// </summary>
		private void MaybeHandleNav( PlacementConfig config, GridPos pos, bool building )
		{
			if ( config.navigationoverride != null )
			{
				if ( building ) 
				{
					config.navigationoverride.DeleteNav( pos );
				}
				else 
				{
					config.navigationoverride.RestoreNav( pos );
				}
			}
		}

		public void ForceUnbuilt()
		{
			// Only build-site entities can lose their built state.
			if (config.buildsite)
			{
				_entity.data.placement.isbuilt = false;
			}
		}

		public bool NeedsToBeBuilt() 
		{
			return config.buildsite && !_entity.data.placement.isbuilt;
		}

		/// <summary>
		/// True for entities that are not build sites or are already built.
		/// </summary>
		public bool NeedsBuiltInstantly()
		{
			return !NeedsToBeBuilt();
		}

        public void FinishBuilding()
        {
            // Floor entities skip the warning when finished again, but the flag is still set and
            // the finish event is sent in every case.
            if (_entity.data.placement.isbuilt && _entity.config.floor == null)
            {
                Logger.Warning("Finishing already finished unit! LOC: " + _entity.data.placement.gridpos + " ENTITY " + _entity.GetUniqueName());
            }
            _entity.data.placement.isbuilt = true;

            MaybeClearWallpaper();
            RefreshBuiltVisuals();

            // tell environment that the floor has been built
            Game.ctx.events.Send(GameEventType.EntityConstructionFinish, _entity.id);
        }

		/// <summary>
		/// Resets wallpaper under the footprint to the no-wallpaper config. This is skipped for
		/// floors and for entities that allow wallpaper beneath them, and does nothing for an
		/// entity that is not inserted.
		/// </summary>
		private void MaybeClearWallpaper()
		{
			if (_entity.components.floor != null) {
				return;
			}
			if (_entity.config.placement.allowswallpaperunder) {
				return;
			}

			var wallpaper = FloorUtil.FindWallpaperConfig( WallpaperConfig.NO_WALLPAPER_ID );
			ForEachFootprintPosition((GridPos pos) => {
				Game.ctx.board.grid.SetWallpaper(pos, wallpaper);
			});
		}

        private void RefreshBuiltVisuals()
        {
            if (_entity.components.floor != null)
            {
                // Floors are refreshed through their grid cell's wall state instead of a sprite
                // layout.
                var gridcell = Game.ctx.board.grid.FindGridCellOrNull(_entity);
                // for floors: slow update because we want the animation when it finishes building (does pivot change?)
                Game.ctx.board.grid.UpdateWall(gridcell, true); 
            }
            else
            {
                // others: fast update
                bool button = !_entity.data.placement.isbuilt;
                // The construction layout is shown exactly while the entity is not yet built.
                _entity.components.sprite.ToggleLayout(LayoutType.Construction, button);
            }
        }

		#endregion

		/// <summary>
		/// The config and grid position are captured first because instant removal destroys the
		/// entity. Returns false when removal is blocked or the removal type is unknown, and only a
		/// successful removal restores navigation.
		/// </summary>
		public bool DeleteEntity(bool performedByWorker)
		{
			PlacementConfig oldconfig = _entity.config.placement;
			GridPos oldgridpos = _entity.data.placement.gridpos;

			// instantly blow away for workers
			bool found;
			// Workers and the instant-destroy cheat skip ValidateRemoval and the configured
			// removal action.
			if (performedByWorker || Game.serv.globals.settings.cheats.forceinstantdestroy)
			{
				InstantRemove();
				found = true;
			}
			else 
			{
				found = ManualRemove();
			}

			if ( found ) 
			{
				MaybeHandleNav( oldconfig, oldgridpos, false );
			}
			return found;
		}

		private void InstantRemove()
		{
			Game.ctx.board.DestroyEntity(entity, true, "instant-remove");
		}

		public bool ValidateRemoval()
		{
			switch (config.blockremove)
			{
				case BlockRemoveTest.Always:
					OkPopup.Show(global::Game.Services.Loc.Get(config.blockremoveloc), null);
					return false;

				case BlockRemoveTest.Elevator:
					// Cells one row above and one row below this entity's position.
					GridPos aboveGridPos = GetGridPosition().Add(0, 1);
					GridPos belowGridPos = GetGridPosition().Add(0, -1);

					// either the space above OR the space below has to be empty or not elevator-related
					bool aboveEmptyOrElevator = EmptyOrNotElevator(aboveGridPos);
					bool belowEmptyOrElevator = EmptyOrNotElevator(belowGridPos);
					// Away from the lobby, removal is blocked only when both neighbours hold
					// elevator-related entities.
					bool neitherEmptyOrElevator = (!aboveEmptyOrElevator && !belowEmptyOrElevator);

					// additionally, the special case of removing elevator from lobby level
					bool lobbyAndNotBoth = (GetGridPosition().y == 0 && (!aboveEmptyOrElevator || !belowEmptyOrElevator));
					if (neitherEmptyOrElevator || lobbyAndNotBoth)
					{
						OkPopup.Show(global::Game.Services.Loc.Get(config.blockremoveloc), null);
						return false;
					}
					break;

				case BlockRemoveTest.Never:
					break;

				default:
					// An unknown test value logs a warning but still allows removal.
					Logger.Warning("Unknown block remove value: " + config.blockremove);
					break;
			}

			return true;
		}

		private bool ManualRemove()
		{
			bool testValid = ValidateRemoval();
			if (!testValid)
			{
				return false;
			}

			// The Special cases hand the move-out to a delegate given to the intercepting
			// component, which runs the move-out only if it invokes that delegate.
			switch (config.onremove)
			{
				// actions related to sim
				case RemoveType.Delete:
					Game.ctx.sim.moveins.MoveOutAndReplaceWithTrash(entity, MoveOutType.DeletedNoTrash);
					break;
				case RemoveType.Rubble:
					Game.ctx.sim.moveins.MoveOutAndReplaceWithTrash(entity, MoveOutType.DeletedWithTrash);
					break;
				case RemoveType.Evict:
					if ( entity.components.unit != null ) 
					{
							entity.components.unit.StartEviction();
					}
					break;
				case RemoveType.DecoEvictOrDelete:
					// A unit without a prestige component is moved out with no trash. An entity
					// without a unit does nothing, yet the method still returns true.
					if (entity.components.unit != null)
					{
						// only deco has prestige component
						if (entity.components.prestige != null)
						{
							entity.components.unit.StartEviction();
						} else {
							Game.ctx.sim.moveins.MoveOutAndReplaceWithTrash(entity, MoveOutType.DeletedNoTrash);
						}
					}
					break;

				// actions with special handling
				case RemoveType.SpecialEvents:
					entity.components.eventspace.InterceptRemove(delegate ()
					{
						Game.ctx.sim.moveins.MoveOutAndReplaceWithTrash(entity, MoveOutType.DeletedWithTrash);
					});
					break;
				case RemoveType.SpecialHotelRooms:
					entity.components.hotelroom.InterceptRemove(delegate ()
					{
						Game.ctx.sim.moveins.MoveOutAndReplaceWithTrash(entity, MoveOutType.DeletedWithTrash);
					});
					break;
				case RemoveType.SpecialFrontDesk:
					Game.ctx.sim.hotel.InterceptRemoveFrontDesk(delegate ()
					{
						Game.ctx.sim.moveins.MoveOutAndReplaceWithTrash(entity, MoveOutType.DeletedNoTrash);
					});
					break;
				default:
					Logger.Error("Unknown removal type: " + config.onremove);
					// Returning false here stops DeleteEntity from restoring navigation.
					return false;
			}

			return true;
		}

		private bool EmptyOrNotElevator(GridPos pos)
		{
			Entity entityAtPos = Game.ctx.board.grid.FindEntityOrNull(pos);
			// A cell counts as clear when it is empty, has no path config, or has a path that is
			// not any kind of elevator.
			return (entityAtPos == null || entityAtPos.config.path == null || !entityAtPos.config.path.isElevatorAny);
		}

		public void Relocate(GridPos pos)
		{
			// Captured before the move, so trash lands on the cells being vacated.
			GridPos oldgridpos = entity.components.placement.GetGridPosition();
			MoveGrid(pos);
			MaybeAddTrash(oldgridpos);
			
			// if rebuild-on-move, do as such (i.e. mess up and require supports)
			if (config.buildsite)
			{
				// Relocating a build site resets it to unbuilt and starts a build (queued unless
				// the instant-build cheat is on), then fires its workers and kills its residents.
				ForceUnbuilt();
				StartBuilding( false );

				// blow away residents...
				if (entity.components.workplace != null)
				{
					entity.components.workplace.FireAllWorkers(false);
				}
				if (entity.components.residence != null)
				{
					entity.components.residence.KillAllResidents(false);
				}
			}
		}

		private void MaybeAddTrash( GridPos gridpos )
		{
			// Entities removed by plain deletion leave no trash when moved.
			if ( config.onremove == RemoveType.Delete )
			{
				return;
			}

			// Creates one trash entity per footprint cell at the old position and announces each
			// one with a TrashAdded event.
			config.ForEachFootprintPosition(Game.ctx.board.grid, gridpos, (GridPos pos) =>
			{
				Entity trash = Game.ctx.board.CreateEntity("trash-relocate", pos, true, null);
				Game.ctx.events.Send(GameEventType.TrashAdded, trash.id, pos);
			}, true);
		}

		#region per-instance breakage
		
		/// <summary>
		/// No roll happens during tutorials, for unbuilt entities, or for entities that are already
		/// broken.
		/// </summary>
		private void TryBreakStuff(){
			if( Game.serv.tutorial.IsAnyRunning ) {
				return;
			}

			// not broken if we're not built		
			if(_entity.components.placement.NeedsToBeBuilt()){
				return;
			}
			
			if( data.broken ) {
				return;
			}

			// determine if we can break
			float roll = _entity.data.ident.rng.GenerateFloat();
			float breakahead = config.breakage.Evaluate(_entity, null);
			// Breaks when the roll falls below the evaluated breakage chance; for example, a
			// chance of 0.05 and a roll of 0.03 breaks the entity.
			bool doBreak = roll < breakahead;
		
			// whip out your power drill...
			BreakOrFix(doBreak);
		}
		
		/// <summary>
		/// Returns early when the state is unchanged, so events, hints and tickers fire once per
		/// transition.
		/// </summary>
		private void BreakOrFix(bool broken){
			if( data.broken == broken ){
				return;
			}
			
			data.broken = broken;
			UpdateBrokenVisuals();
			
			// sim event for pondering by artificial stupidity
			Game.ctx.events.Send( broken ? GameEventType.EntityBroken : GameEventType.EntityUnbroken, _entity.id);

			if ( broken ) {				
				_tryToRepairEnabled = true; // for this session, work around serialization issue

				// hint about path functions broken...
				if (_entity.config.path != null) {
					switch( _entity.config.path.type ) {
						case PathModType.Elevator:
						case PathModType.ElevatorWide:
							OneTimeHintUtil.ShowHint("hints.broken.elevator", entity);
							break;
						case PathModType.Escalator:
							OneTimeHintUtil.ShowHint("hints.broken.escalator", entity);
							break;
					}
				} else if (_entity.config.closet != null) {
					// The ticker callback centres the camera on the entity's grid position at the
					// moment the entry is used.
					System.Action followme = delegate {
						GridPosF target = (GridPosF) _entity.components.placement.GetGridPosition();
						var vec = (UnityEngine.Vector2) target.ToWorldPos();
						Game.serv.camera.SetPosition(vec, true, 1f);
					};
					OneTimeHintUtil.ShowHint("hints.broken.meters", entity);
					Game.ctx.hud.tickers.Add(new TickerEntryText(TickerEntryText.ICON_INFO, global::Game.Services.Loc.Get("hints.broken.meters.ticker"), followme, 30f ));
				}
			}
		}
		
		/// <summary>
		/// Smoke is always used, and sparks only for closet entities. Effects are shown only when
		/// none are already showing, and fixing the entity hides every effect.
		/// </summary>
		private void UpdateBrokenVisuals(){
			// as layout switcher or whatever
			_entity.components.sprite.ToggleLayout(LayoutType.Broken, data.broken);
			
			// add the smoke m8
			VfxComponent vfx = _entity.components.vfx;
			if( vfx != null ){
				bool smoke = true;
				bool sparks = _entity.components.closet != null;
				if( IsBroken && !vfx.IsShowing ){
					if( smoke ) {
						vfx.Show( VfxType.BrokenSmoke );
					}
					if( sparks ) {
						vfx.Show( VfxType.Sparks );
					}
				}
				if( !IsBroken && vfx.IsShowing ){
					vfx.HideAll();
				}
			}			
		}
		
		public bool IsBroken{
			get {
				return _entity.data.placement.broken;
			}
		}
		
		/// <summary>
		/// Clears the broken state only. The repair flag stays set, but Update ignores it while the
		/// entity is not broken.
		/// </summary>
		public void Unbreak(){
			BreakOrFix(false);
		}
		
		public void DebugBreak(){
			BreakOrFix(true);
		}
		
		/// <summary>
		/// Avoids queuing a second repair task while one is already assigned or waiting for this
		/// entity.
		/// </summary>
		private void TryAddRepairTask()
		{
			bool isAlreadyAssigned = Game.ctx.sim.support.IsTargetTaskAssignedOrWaiting( SupportTaskType.TaskRepair, _entity.id );
			if ( !isAlreadyAssigned ) 
			{
				Game.ctx.sim.support.AddNewTask( SupportTaskType.TaskRepair, _entity.id, config.repairhours );
			}
		}
		#endregion
	}
	
}
