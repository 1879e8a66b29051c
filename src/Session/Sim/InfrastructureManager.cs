using System;
using System.Collections.Generic;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using Game.Session.Entities.Config;
using Game.Systems.Events;
using Game.Util;
using Assets.Code.Music;

namespace Game.Session.Sim
{
    public class InfrastructureManager : SubManager<SimManager>
    {
        internal static readonly int PIPE_FLOOR = -1;

		// TRICKY: All range types must be unique for Board.Ranges.
		public static readonly RangeType[] ALL_PIPE_TYPES = new RangeType[] 
		{
			RangeType.UtilWater,
			RangeType.UtilGas,
			RangeType.UtilPower,
			RangeType.UtilPhone,
			RangeType.UtilCable,
            RangeType.UtilHVAC,
		};

		public static readonly RangeType[] NEW_GAME_PIPE_TYPES = new RangeType[]
		{
			RangeType.UtilWater,
			RangeType.UtilGas,
			RangeType.UtilPower,
			RangeType.UtilPhone,
			RangeType.UtilCable,
		};

        public static readonly Dictionary<RangeType, UnityEngine.Color> UTIL_COLORS = new Dictionary<RangeType, UnityEngine.Color>(new RangeTypeComparer())
        {
            { RangeType.UtilCable, HexToColor("#EA703BFF") },
            { RangeType.UtilGas, HexToColor("#4CB9D3FF") },
            { RangeType.UtilPhone, HexToColor("#F4A04DFF") },
            { RangeType.UtilPower, HexToColor("#FFE566FF") },
            { RangeType.UtilWater, HexToColor("#4A8DD8FF") },
            { RangeType.UtilHVAC, HexToColor("#4A8DD8FF") },
        };

        public static readonly Dictionary<RangeType, string> UTIL_LOC_STRINGS_PIPES = new Dictionary<RangeType, string>(new RangeTypeComparer())
        {
            { RangeType.UtilCable, "ui.utilcable.pipes" },
            { RangeType.UtilGas, "ui.utilgas.pipes" },
            { RangeType.UtilPhone, "ui.utilphone.pipes" },
            { RangeType.UtilPower, "ui.utilpower.pipes" },
            { RangeType.UtilWater, "ui.utilwater.pipes" },
            { RangeType.UtilHVAC, "ui.utilhvac.pipes" },
        };

        public static readonly Dictionary<RangeType, NotifType> UTIL_MISSING_NOTIFS = new Dictionary<RangeType, NotifType>(new RangeTypeComparer())
        {
            { RangeType.UtilCable, NotifType.NotEnoughCable },
            { RangeType.UtilGas, NotifType.NotEnoughGas },
            { RangeType.UtilPhone, NotifType.NotEnoughPhone },
            { RangeType.UtilPower, NotifType.NotEnoughPower },
            { RangeType.UtilWater, NotifType.NotEnoughWater },
            { RangeType.UtilHVAC, NotifType.NotEnoughHVAC },
        };

		public static readonly Dictionary<RangeType, NotifType> CONN_MISSING_NOTIFS = new Dictionary<RangeType, NotifType>(new RangeTypeComparer())
		{
			{ RangeType.UtilCable, NotifType.NeedConnCable },
			{ RangeType.UtilGas, NotifType.NeedConnGas },
			{ RangeType.UtilPhone, NotifType.NeedConnPhone },
			{ RangeType.UtilPower, NotifType.NeedConnPower },
			{ RangeType.UtilWater, NotifType.NeedConnWater },
			{ RangeType.UtilHVAC, NotifType.NeedConnHVAC },
		};

		private delegate bool HookupFunction(RangeType type, Int32 eid, GridPos pos, GridPos otherpos, Int32 width);

		public enum PipeResult
		{
			FailInvalidPosition = 0,
			OkEmptyCell = 1,
			OkPipeExists = 2,
		}
		private RangeTracker _ranges;

        public InfraDisplay display;
        public InfraStats stats;

        public MideTra.Util.Listeners onInfrastructureInitialized;

        private bool _needToRecomputeUtilityClaims;

		public InfrastructureManager()
		{
        }

        public static bool DebugIsPipeType(RangeType type) 
        {
            return type == RangeType.UtilWater
                    || type == RangeType.UtilGas
                    || type == RangeType.UtilPower
                    || type == RangeType.UtilPhone
                    || type == RangeType.UtilCable
                    || type == RangeType.UtilHVAC;
        }

        private static UnityEngine.Color HexToColor(string hex)
        {
            UnityEngine.ColorUtility.TryParseHtmlString(hex, out UnityEngine.Color color);
            return color;
        }

        public bool IsInfrastructureInitialized { get; private set; }

		public void Initialize(SimManager manager)
		{
			_ranges = Game.ctx.board.ranges;
			onInfrastructureInitialized = new MideTra.Util.Listeners();

			display = new InfraDisplay();
			display.Initialize();

			stats = new InfraStats();
			stats.Initialize();

			Game.ctx.events.AddListener(GameEventType.GameStartedWithoutLoading, OnNewGameStarted);
			Game.ctx.events.AddListener(GameEventType.GameStartedFinishedLoading, OnLoadedGameStarted);
			Game.ctx.events.AddListener(GameEventType.EntityBeforeDestroyedByPlayer, OnBeforeEntityDestroyed);
			Game.ctx.events.AddListener(GameEventType.EntityAfterDestroyedByPlayer, OnAfterEntityDestroyed);
			Game.ctx.events.AddListener(GameEventType.EntityConstructionFinish, OnAfterConstructionFinished);
			Game.ctx.events.AddListener(GameEventType.EntityBroken, OnEntityBrokenUnbroken);
			Game.ctx.events.AddListener(GameEventType.EntityUnbroken, OnEntityBrokenUnbroken);
			Game.ctx.events.AddListener(GameEventType.RandomEventChanged, OnRandomEvent);
		}

		public void Release()
		{
			Game.ctx.events.RemoveListener(GameEventType.GameStartedWithoutLoading, OnNewGameStarted);
			Game.ctx.events.RemoveListener(GameEventType.GameStartedFinishedLoading, OnLoadedGameStarted);
			Game.ctx.events.RemoveListener(GameEventType.EntityBeforeDestroyedByPlayer, OnBeforeEntityDestroyed);
			Game.ctx.events.RemoveListener(GameEventType.EntityAfterDestroyedByPlayer, OnAfterEntityDestroyed);
			Game.ctx.events.RemoveListener(GameEventType.EntityConstructionFinish, OnAfterConstructionFinished);
			Game.ctx.events.RemoveListener(GameEventType.EntityBroken, OnEntityBrokenUnbroken);
			Game.ctx.events.RemoveListener(GameEventType.EntityUnbroken, OnEntityBrokenUnbroken);
			Game.ctx.events.RemoveListener(GameEventType.RandomEventChanged, OnRandomEvent);

			onInfrastructureInitialized.Clear();
			onInfrastructureInitialized = null;
			
			stats.Release();
			stats = null;

			display.Release();
			display = null;

			_ranges = null;
        }

		private void OnNewGameStarted(GameEvent gev)
		{
			// RULE -- All the pipes on the map start active, but are not connected to anything.
			var grid = Game.ctx.board.grid;
			for (int i = 0; i < NEW_GAME_PIPE_TYPES.Length; i++)
			{
				var type = NEW_GAME_PIPE_TYPES[i];

                _ranges.GetFloor(PIPE_FLOOR).AddRange(type, PIPE_FLOOR, grid.mapleft - 1, grid.mapright + 1);

                // NOTE: Same as updinfraoverlay in old code.
                UpdateActivation(type);
            }

            IsInfrastructureInitialized = true;
            onInfrastructureInitialized.Invoke();
		}

		private void OnLoadedGameStarted(GameEvent gev)
		{
			// NOTE: connections loaded in SimManager.
			for (int i = 0; i < ALL_PIPE_TYPES.Length; i++)
			{
				var type = ALL_PIPE_TYPES[i];

                // NOTE: Same as updinfraoverlay in old code.
                UpdateActivation(type);
            }

			stats.RecomputeAvailable();
            display.RegenerateAllPipes();

			IsInfrastructureInitialized = true;
            onInfrastructureInitialized.Invoke();
        }

        private void UpdateActivation(RangeType type)
        {
            RecomputeActivation(type);
            display.RegeneratePipes(type);
        }

        public void DoMinuteUpdate()
        {
			if( _needToRecomputeUtilityClaims )
			{
				_needToRecomputeUtilityClaims = false;
				stats.RecomputeNeededAndClaimed();
			}
		}

		public void OnEntityBrokenUnbroken(GameEvent gev)
		{
			var e = Game.ctx.entityman.Find(gev.eid);

			// TRICKY: We don't call OnUtilitySupplyChange because of performance.  It would cause a meter to stat and slow things down.
			if( e.components.closet != null )
			{
				// Note that we don't currently call recomputeneeded, due to performance concerns.
				stats.RecomputeAvailable();
				display.RegenerateAllPipes();
			}
		}

		public void OnRandomEvent(GameEvent gev)
		{
			stats.RecomputeAvailable();
		}

		public void ShowClosetDialog(Entity e)
		{
			Game.ctx.hud.unitinfo.Show(e);

			// SOUND.
			var config = e.config.closet;
			if( config == null )
			{
				Logger.Warning("Expected infra entity, got: "+e.GetUniqueName());
				return;
			}

			var comp = e.components.closet;
			if( ! config.IsMeter() )
			{
				Game.serv.audio.PlayUISFX(UIEffectType.UnitClickClosetGeneric);

			}
			else if( comp.ProvidesUtilityOfType(RangeType.UtilPower) )
			{
				Game.serv.audio.PlayUISFX(UIEffectType.UnitClickClosetPower);

			}
			else if( comp.ProvidesUtilityOfType(RangeType.UtilPhone) )
			{
				Game.serv.audio.PlayUISFX(UIEffectType.UnitClickClosetPhone);

			}

			else if( comp.ProvidesUtilityOfType(RangeType.UtilCable) )
			{
				Game.serv.audio.PlayUISFX(UIEffectType.UnitClickClosetCable);

			}

			else if( comp.ProvidesUtilityOfType(RangeType.UtilWater) )
			{
				Game.serv.audio.PlayUISFX(UIEffectType.UnitClickClosetWater);

			}

			else if( comp.ProvidesUtilityOfType(RangeType.UtilGas) )
			{
				Game.serv.audio.PlayUISFX(UIEffectType.UnitClickClosetGas);

			}
            else if (comp.ProvidesUtilityOfType(RangeType.UtilHVAC))
            {
                Game.serv.audio.PlayUISFX(UIEffectType.UnitClickClosetGas);

            }
        }

		public void HideClosetDialog(Entity e)
		{
			Game.ctx.hud.unitinfo.Hide();
		}

		public PipeResult CanPlacePipeDisconnected(RangeType type, GridPos pos)
		{
			if(! IsPosValidGridCell(pos) )
			{
				return PipeResult.FailInvalidPosition;
			}
			else if( _ranges.FindRangeThatContains(type, pos) != null )
			{
				// Nothing special, because just overbuilding an existing one.
				return PipeResult.OkPipeExists;
			}
			else
			{
				return PipeResult.OkEmptyCell;
			}
		}

		public bool CanPlacePipe(RangeType type, GridPos pos, out GridPos connector)
		{
			if( ! IsPosValidGridCell(pos) || _ranges.FindRangeThatContains(type, pos) != null )
			{
				// Bad placement position that already has a pipe, or isn't valid.
				connector = new GridPos();
				return false;
			}
			else
			{
                int dxleft = 2;
				bool hitright = CanPlacePipeHelper(type, pos, 1, dxleft, out GridPos rightconnector);
				bool hitleft = CanPlacePipeHelper(type, pos, -1, dxleft, out GridPos leftconnector);

				if (hitright && hitleft)
				{
					// Found connections both directions, pick the closer one.
					var xleft = rightconnector.x - pos.x;
					var xright = pos.x - leftconnector.x;
					if (xleft <= xright)
					{
						connector = rightconnector;
					}
					else
					{
						connector = leftconnector;
					}
					return true;
				}
				else if (hitleft)
				{
					// Possible to connect left.
					connector = leftconnector;
					return true;
				}
				else if (hitright)
				{
					// Possible to connect right.
					connector = rightconnector;
					return true;
				}
				else
				{
					// Invalid connect left/right.
					connector = leftconnector;
					return false;
				}
			}
		}

		private bool CanPlacePipeHelper(RangeType type, GridPos thispos, Int32 dir, Int32 dxleft, out GridPos connector)
		{
			// Failing connection, reached left/right limit.
			if (dxleft <= 0)
			{
				connector = new GridPos();
				return false;
			}

			// Keep looking for connections in the target direction.
			var otherpos = thispos.Add(dir, 0);
			var otherrange = _ranges.FindConnectedRangeThatContains(type, otherpos);
			if( otherrange != null )
			{
				// Successful connection.
				connector = otherpos;
				return true;
			}

			bool hit = CanPlacePipeHelper(type, otherpos, dir, dxleft - 1, out connector);
			return hit;
		}

		private bool IsPosValidGridCell(GridPos pos)
		{
			// In order to place a pipe, we need a valid placeable floor.
			var cell = Game.ctx.board.grid.FindGridCellOrNull(pos);
			return (cell != null) && cell.hasFloor;
		}

		public bool ShouldShowBuildPipeValidCursor(RangeType type, GridPos pos)
		{
			if( ! IsPosValidGridCell(pos) )
			{
				return false;
			}

			var leftpos = pos.Add(-1, 0);
			var rightpos = pos.Add( 1, 0);

			// RULE: User can built pips that are branches off connections part of their network.
			var prevrange = _ranges.FindRangeThatContains(type, pos);
			if( prevrange != null )
			{
				// RULE: User can built pips that are branches off connections part of their network.
				// RULE: Can't build a new connection, if there isn't one already.
				if( ! prevrange.infraactive || ! prevrange.IsEndpoint(pos) )
				{
					// Existing range not active, or not on an endpoint.
					return false;
				}

				// Ensure that at least one of them is directly connected.
				var leftcanconn = IsPosValidGridCell(leftpos) && _ranges.FindConnectedRangeThatContains(type, leftpos) == null;
				var rightcanconn = IsPosValidGridCell(rightpos) && _ranges.FindConnectedRangeThatContains(type, rightpos) == null;
				return leftcanconn || rightcanconn;
			}
			else
			{
				// Empty floor cell, so make sure there is at leas one connection available to permit new range.
				var leftcanconn = IsPosValidGridCell(leftpos) && _ranges.FindConnectedRangeThatContains(type, leftpos) != null;
				var rightcanconn = IsPosValidGridCell(rightpos) && _ranges.FindConnectedRangeThatContains(type, rightpos) != null;
				return leftcanconn || rightcanconn;
			}
		}

		public bool ShowBuildPipeWarning(RangeType type, GridPos pos)
		{
			// RULE: No grid, no build.
			var cell = Game.ctx.board.grid.FindGridCellOrNull(pos);
			if( cell == null || ! cell.hasFloor )
			{
				// Nothing significant because no placement is allowed anyway.
				return false;
			}

			// RULE: No warning if you're overbuilding an existing range.
			var prevrange = _ranges.FindRangeThatContains(type, pos);
			if( prevrange != null )
			{
				// Nothing significant because placement is always possible.
				return false;
			}

			var leftpos = pos.Add(-1, 0);
			var rightpos = pos.Add( 1, 0);

			// RULE: No warning if there is at least one neighboring pipe, and every neighboring pipe is active.
			var leftrange = _ranges.FindRangeThatContains(type, leftpos);
			var rightrange = _ranges.FindRangeThatContains(type, rightpos);
			if ((leftrange != null || rightrange != null)
				&& (leftrange == null || leftrange.infraactive)
				&& (rightrange == null || rightrange.infraactive))
			{
				// Nothing significant to mention.
				return false;
			}

			// Currently disconnected from the network.
			return true;
		}

		public void DoPlacePipe(RangeType type, GridPos pos)
		{
			_ranges.EnsureInARange(type, pos);

			// Connect or reconnect to closet.
			UpdateClosetOnPipeChange(type, pos, true);

			// Determine activation.
			UpdateActivation(type);

            _needToRecomputeUtilityClaims = true;
        }

		public Boolean CanRemovePipe(RangeType type, GridPos pos, Boolean ignorePresenceCheck)
		{
            // Don't allow removal of bad gridpos meter pipes; Fixes Issue Id-3232.
            if (pos.y == -1)
            {
                return false;
            }

            if (ignorePresenceCheck)
			{
                return IsPosValidGridCell(pos);
			}

			var range = _ranges.FindRangeThatContains(type, pos);
			if( range == null )
			{
				return false;
			}

			// Check for over-removing a meter.
			var e = Game.ctx.board.grid.FindEntityOrNull(pos);
			if( e != null && e.components.closet && e.components.closet.ProvidesUtilityOfType(type) )
			{
				return false;
			}

			return true;
		}

		public void DoRemovePipe(RangeType type, GridPos pos)
		{
			// Remove connections to closet (if pos connects to a closet).
			UpdateClosetOnPipeChange(type, pos, false);

			// Actually remove pipe from the range.
			_ranges.RemoveFromARange(type, pos);

            // Determine activation.
            UpdateActivation(type);

            _needToRecomputeUtilityClaims = true;
        }

        // | == InfrastructureManager.hint.active == |
        // @PERFORMANCE: caller does double-lookup into _ranges, if self-optimizing performance.
        public bool DoesHaveActivePipe(RangeType type, GridPos pos)
		{
            Range prevrange = _ranges.FindRangeThatContains(type, pos);
            return (prevrange != null) && prevrange.infraactive;
		}

        public bool DoesHavePipe(RangeType type, GridPos pos)
        {
            Range prevrange = _ranges.FindRangeThatContains(type, pos);
            return (prevrange != null);
        }

		public void DoRemoveAllPipesWeCan(GridPos pos)
		{
			// NOTE: could optimization here if there is a CanRemoveAnyPipes() function.
			foreach (var type in ALL_PIPE_TYPES)
			{
				if (CanRemovePipe(type, pos, false))
				{
					DoRemovePipe(type, pos);
				}
			}
		}

		public void OnUtilitySupplyChange(RangeType utility)
		{
			// @PERFORMANCE: We could not refresh things more often than every N frames, but right now this is relative to a STAT operation in the simulation.
			display.RegeneratePipes(utility);
		}

		private void UpdateClosetOnPipeChange(RangeType type, GridPos buildpos, bool added)
		{
			if( buildpos.y <= PIPE_FLOOR )
			{
				// Connection above.
				UpdateClosetOnPipeChange(type, buildpos, buildpos.Add(0, -1), added);
			}
			if( buildpos.y >= PIPE_FLOOR )
			{
				// Connection below.
				UpdateClosetOnPipeChange(type, buildpos, buildpos.Add(0, 1), added);
			}
		}

		private void UpdateClosetOnPipeChange(RangeType type, GridPos buildpos, GridPos connpos, bool added)
		{
			// -- If there is a closet, ensure there is a hookup connection with the pipe.
			var ce = Game.ctx.board.grid.FindEntityOrNull(connpos);
			if( ! IsValidCloset(ce, type) )
			{
				// Invalid closet, so skip the rest.
				return;
			}

			if( added )
			{
				EnsureHookup(type, ce.id, connpos, buildpos, 1);
			}
			else
			{
				RemoveHookup(type, ce.id, connpos, buildpos, 1);
			}
		}

		private int FindHookupDirection(GridPos pos)
		{
			return pos.y >= 0 ? -1 : 1;
		}

		private bool IsValidCloset(Entity e, RangeType type)
		{
			return e != null && e.components.closet != null && e.components.closet.ProvidesUtilityOfType(type) && ! e.components.placement.NeedsToBeBuilt();
		}

		private void RunHookup(HookupFunction fn, Entity e)
		{
			if( e == null || e.config.closet == null || e.config.closet.provides == null)
			{
				// Not similar enough to a closet config.
				return;
			}

			// Get config info.
			var config = e.config.closet;

			var pos = e.data.placement.gridpos;
			var otherpos = pos.Add(0, FindHookupDirection(pos));

			for( var i = 0; i < config.provides.Count; i++ )
			{
				var valuepair = config.provides[i];
				var type = valuepair.type;

                var didDo = fn(type, e.id, pos, otherpos, e.components.placement.config.size.x);
                if (didDo) UpdateActivation(type);
			}
		}

		private void OnBeforeEntityDestroyed(GameEvent gev)
		{
			var e = Game.ctx.entityman.Find(gev.eid);

			// -- If there is a closet, reconnect hookup with the pipe.
			RunHookup(RemoveHookup, e);

            // -- If meter, update stats after animation.
			if (e.components.closet != null && e.config.closet.IsMeter())
			{
				// Ok now we have to wait a frame for the old panel to go away, for reasons Unknown (because it's caled "onafter"?!)
				foreach (var valuepair in e.components.closet.config.provides)
				{
					TimerUtil.RunNextFrame(() =>
					{
                        display.RegeneratePipes(valuepair.type);	// NOTE: done faster in recompute, but keep here for safety
                    });
				}
			}
		}

		private void OnAfterEntityDestroyed(GameEvent gev)
		{
			if( gev.eid == 0 || gev.context == null )
			{
				return;
			}

			var template = Game.ctx.entityman.FindTemplate(gev.context);
			if(template == null)
			{
				return;
			}

			bool isCloset = template.closet != null;
			bool needsUtilities = template.unit != null && template.unit.needutilities != null && template.unit.needutilities.Count > 0;
			if( isCloset || needsUtilities)
			{
				stats.RecomputeAvailable();
				display.RegenerateAllPipes();
			}
		}

		private bool EnsureHookup(RangeType type, int eid, GridPos pos, GridPos otherpos, int width)
        {
			for( var i = 0; i < width; i++ )
			{
				_ranges.EnsureInARange(type, pos.Add(i, 0));
			}

			var prevconn = _ranges.FindConnectorOrNull(type, pos, otherpos);
			if (prevconn != null && prevconn.eid == eid)
			{
				// The connection was already made.
				return false;
			}

			var ra = _ranges.FindRangeThatContains(type, pos);
			var rb = _ranges.FindRangeThatContains(type, otherpos);
			if(ra == null || rb == null)
			{
				return false;
			}

			ra.MakeConnection(pos, rb, otherpos, eid);

			return true;
		}

		private bool RemoveHookup(RangeType type, Int32 eid, GridPos pos, GridPos otherpos, Int32 width)
		{
			var prevconn = _ranges.FindConnectorOrNull(type, pos, otherpos);
			if (prevconn == null || prevconn.eid != eid )
			{
				// Not connected, or connected to something else.  Skip the rest.
				return false;
			}

			var ra = _ranges.FindRangeThatContains(type, pos);
			ra.RemoveConnection(prevconn);
            return true;
		}

        private void RecomputeActivation(RangeType type)
        {
            // RULE: All ranges on the pipe floor are active.
            var floorabove = _ranges.GetFloor(PIPE_FLOOR);
            var ranges = floorabove.GetRangesUnsafe(type);

            for (Int32 i = 0, c = ranges.Count; i < c; i++)
            {
                var range = ranges[i];
                range.infraactive = true;
            }

            // RULE: If a connection to the floor towards the pipe floor is active, then turn on.
            var maptop = Game.ctx.board.grid.maptop;
            for (var y = PIPE_FLOOR + 1; y < maptop; y++)
            {
                RecomputeActivation(type, y);
            }

            var mapbottom = Game.ctx.board.grid.mapbottom;
            for (var y = PIPE_FLOOR - 1; mapbottom <= y; y--)
            {
                RecomputeActivation(type, y);
            }
        }

        /// Important: Any RANGE that an EID connects to....  Any other range equivalent of these ID's on N+1 or N-1 floors can be activated.
        private void RecomputeActivation(RangeType type, Int32 y)
        {
            var floor = _ranges.GetFloor(y);
            if (floor == null)
            {
				Logger.Error("Invalid floor: "+y);
                return;
            }

			var dy = y >= PIPE_FLOOR ? (y - 1) : (y + 1);
            var ranges = floor.GetRangesUnsafe(type);

            for (Int32 i = 0, c = ranges.Count; i < c; i++)
            {
                var range = ranges[i];
				var active = range.nodes.Count > 0 && CheckIsAnyFloorConnectionActive(range, dy);
                range.infraactive = active;
            }
        }

		private bool CheckIsAnyFloorConnectionActive(Board.Range range, int tofloor)
		{
            // RULE: If the range has at least one paired connection on a floor that has one...
			var nodes = range.nodes;
            for (var i = 0; i < nodes.Count; i++)
            {
                var node = nodes[i];

                var conns = node.connectors;
                for (var j = 0; j < conns.Count; j++)
                {
                    var conn = conns[j];

                    var e = Game.ctx.entityman.Find(conn.eid);

                    // RULE: Only connects if not under construction
                    if(e != null && e.components.closet != null && e.components.placement.NeedsToBeBuilt())
                    {
                        continue;
                    }

                    var othernode = conn.GetOtherEndpointOrNull(node);
                    if (othernode != null && othernode.pos.y == tofloor)
                    {
                        var otherrange = othernode.range;
                        if( otherrange != null && otherrange.infraactive )
                        {
                            return true;
                        }
                    }
                }
            }

			return false;
		}

		private void OnAfterConstructionFinished(GameEvent gev)
		{
			var e = Game.ctx.entityman.Find(gev.eid);
			if( e == null || e.config.unit == null )
			{
				return;
			}

			// RULE: Create hookups for the new pipe piece.
			if( e.config.closet != null )
			{
                e.components.closet.OnAfterClosetPlaced();
				
				foreach( var valuepair in e.config.closet.provides )
				{
					RunHookup(EnsureHookup, e);
                    UpdateClosetOnPipeChange(valuepair.type, e.components.placement.GetGridPosition(), true);
                }

                foreach (var valuepair in e.config.closet.provides)
				{
					// Note: Any new pipes are active by default.
					RecomputeActivation(valuepair.type);
				}

				stats.RecomputeAvailable();
				display.RegenerateAllPipes();
			}
			else if(e.config.unit.needutilities != null)
			{
				stats.RecomputeNeededAndClaimed();
			}
        }
    }
}
