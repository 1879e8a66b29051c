/*
 * The session's board: the grid of cells over the lot, the ranges (walkable spans and utility
 * pipes) with navigation over them, heatmaps, the lot's space use, peep positions and debug
 * overlays. Entities are created onto and destroyed from the board here, and the selected
 * entity is kept here. Saved under the session's "board" member.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Services;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Session.Sim;
using Game.Systems.Events;

namespace Game.Session.Board
{
    public class BoardManager : BaseManager, ISaveLoadProvider, ISaveLoadObserver
    {
        // extra cells drawn around the grid by the backdrop, and allowed around it for the camera
        public static readonly GridPos BACKDROP_MARGIN = new GridPos(30, 10);
        public static readonly GridPos VIEWPORT_MARGIN = new GridPos(10, 4);

        public Grid grid { get; private set; }
        public RangeTracker ranges { get; private set; }
        public Heatmaps heatmaps { get; private set; }
        public NavManager nav { get; private set; }
        public SpaceTracker space { get; private set; }
        public PeepPositions peeppos { get; private set; }
        public BoardDebug debug { get; private set; }

        public Entity selected { get; private set; }

        public override List<Type> GetManagerDependencies()
        {
            return new List<Type>() { typeof(EventBus), typeof(GameClock), typeof(EntityManager) };
        }

        public override void Initialize(SessionContext ctx)
        {
            base.Initialize(ctx);

            grid = new Grid();
            grid.Initialize(this);
            ranges = new RangeTracker();
            ranges.Initialize(this);
            heatmaps = new Heatmaps();
            heatmaps.Initialize(this);
            nav = new NavManager();
            nav.Initialize(this);
            space = new SpaceTracker();
            space.Initialize(this);
            peeppos = new PeepPositions();
            peeppos.Initialize(this);
            debug = new BoardDebug();
            selected = null;
        }

        public override void Release()
        {
            selected = null;
            debug = null;
            peeppos.Release();
            peeppos = null;
            space.Release();
            space = null;
            nav.Release();
            nav = null;
            heatmaps.Release();
            heatmaps = null;
            ranges.Release();
            ranges = null;
            grid.Release();
            grid = null;

            base.Release();
        }

        public override void Update()
        {
            base.Update();
            nav.Update();
            space.Update();
        }

        #region entities

        public Entity CreateEntity(string template, GridPos gridpos, bool insert, Action<Entity> initProc = null)
        {
            return CreateEntity(Game.ctx.entityman.FindTemplate(template), gridpos, insert, initProc);
        }

        public Entity CreateEntity(string template, WorldPos worldpos, bool insert, Action<Entity> initProc = null)
        {
            return CreateEntity(Game.ctx.entityman.FindTemplate(template), worldpos, insert, initProc);
        }

        // insert puts the entity into its grid cells; otherwise it is just moved to the position
        public Entity CreateEntity(EntityTemplate template, GridPos gridpos, bool insert, Action<Entity> initProc = null)
        {
            Entity e = MakeEntity(template, initProc);
            if (e == null)
                return null;

            if (e.components.placement == null)
            {
                if (e.components.sprite != null) e.components.sprite.MoveAnimation(grid.GridPosToWorldPos(gridpos));
            }
            else if (insert)
            {
                InsertHelper(e, gridpos);
            }
            else
            {
                e.components.placement.MoveGrid(gridpos);
            }
            return e;
        }

        public Entity CreateEntity(EntityTemplate template, WorldPos worldpos, bool insert = false, Action<Entity> initProc = null)
        {
            Entity e = MakeEntity(template, initProc);
            if (e == null)
                return null;

            if (e.components.placement == null)
            {
                if (e.components.sprite != null) e.components.sprite.MoveAnimation(worldpos);
            }
            else if (insert)
            {
                InsertHelper(e, grid.WorldPosToGridPos(worldpos));
            }
            else
            {
                e.components.placement.MoveWorld(worldpos);
            }
            return e;
        }

        // Peeps and other free movers: placed at a fractional grid position, not snapped to a cell.
        // (useSpawnPointForSoundPos only matters to positional sound, which this build does not play.)
        public Entity CreateEntity(EntityTemplate template, GridPosF gridpos, bool useSpawnPointForSoundPos = false, Action<Entity> initProc = null)
        {
            return CreateEntity(template, grid.GridPosFToWorldPos(gridpos), false, initProc);
        }

        // Entities that take no grid cells (walls behind floors) still count as placed on the board
        private void InsertHelper(Entity e, GridPos gridpos)
        {
            e.components.placement.Insert(gridpos);
            if (!e.config.placement.insertinmap && !e.data.placement.invalidpos)
            {
                e.data.placement.inserted = true;
            }
            if (e.components.sprite != null)
            {
                e.components.sprite.MoveAnimation(e.data.placement.worldpos);
            }
        }

        private Entity MakeEntity(EntityTemplate template, Action<Entity> initProc)
        {
            if (template == null)
            {
                Logger.Error("Can't create an entity from a missing template");
                return null;
            }

            Entity e = Game.ctx.entityman.Create(template);
            if (e != null && initProc != null)
            {
                initProc(e);
            }
            return e;
        }

        // Takes the entity off the board and destroys it. Player-initiated destruction is announced
        // (before, while the entity is still in place, and after, with its template name).
        public void DestroyEntity(Entity e, bool playerInitiated, string reason)
        {
            if (e == null)
                return;

            if (selected == e)
            {
                DoDeselectAll();
            }
            // the info dialogs that show the entity close with it
            if (Game.ctx.hud.unitinfo.GetEid() == e.id) Game.ctx.hud.unitinfo.Hide();
            if (Game.ctx.hud.peepinfo.GetEid() == e.id) Game.ctx.hud.peepinfo.Hide();

            int eid = e.id;
            string template = e.config.template;
            GridPos? pos = null;
            if (e.components.placement != null && !e.data.placement.invalidpos)
            {
                pos = e.data.placement.gridpos;
            }

            if (playerInitiated)
            {
                Game.ctx.events.SendImmediate(GameEventType.EntityBeforeDestroyedByPlayer, eid, pos, reason);
            }

            if (e.components.placement != null)
            {
                e.components.placement.Remove(false);
            }
            Game.ctx.entityman.DestroyEntity(e);

            if (playerInitiated)
            {
                Game.ctx.events.Send(GameEventType.EntityAfterDestroyedByPlayer, eid, pos, template);
            }
        }

        #endregion

        #region selection

        public void DoSelect(Entity e)
        {
            if (selected == e)
                return;

            DoDeselectAll();
            selected = e;
            if (e != null && e.components.sprite != null)
            {
                e.components.sprite.SetHighlight();
            }
        }

        public void DoDeselectAll()
        {
            if (selected != null && selected.components.sprite != null)
            {
                selected.components.sprite.ClearHighlight();
            }
            selected = null;
        }

        #endregion

        // Runs before the session's managers are released, while the HUD is still there: drops the
        // selection, takes every entity off the board and destroys the people, overlays and peep map.
        public void ClearGameBoardOnShutdown()
        {
            DoDeselectAll();
            foreach (var e in new List<Entity>(Game.ctx.entityman.GetAllEntities()))
            {
                if (e.initialized)
                    e.Remove(true);
            }
            foreach (var peep in new List<Entity>(Game.ctx.entityman.GetCachedPeepEntitiesUnsafe()))
            {
                DestroyEntity(peep, false, "shutdown");
            }
            debug.Reset();
            peeppos.Clear();
        }

        public void DrawDebug()
        {
            if (debug != null)
            {
                debug.Draw(this);
            }
        }

        #region bounds

        // World-space rectangle of the grid plus the backdrop margin
        public static Rect GenerateBackdropBounds()
        {
            return GenerateBounds(BACKDROP_MARGIN);
        }

        // World-space rectangle the camera may show: the grid plus the viewport margin
        public static Rect GenerateViewportBounds()
        {
            return GenerateBounds(VIEWPORT_MARGIN);
        }

        private static Rect GenerateBounds(GridPos margin)
        {
            Grid g = Game.ctx.board.grid;
            return new Rect(
                (g.mapleft - margin.x) * Grid.CELLSIZE.x,
                (g.mapbottom - margin.y) * Grid.CELLSIZE.y,
                (g.mapwidth + margin.x * 2) * Grid.CELLSIZE.x,
                (g.mapheight + margin.y * 2) * Grid.CELLSIZE.y);
        }

        #endregion

        #region save/load

        public Hashtable Save()
        {
            return new Hashtable() {
                { "grid", grid.Save() },
                { "ranges", ranges.Save() },
                { "heatmaps", heatmaps.Save() },
            };
        }

        public void Load(Hashtable data)
        {
            if (data == null)
                return;

            var gridData = data["grid"] as Hashtable;
            if (gridData != null) grid.Load(gridData);
            var rangeData = data["ranges"] as Hashtable;
            if (rangeData != null) ranges.Load(rangeData);
            var heatmapData = data["heatmaps"] as Hashtable;
            if (heatmapData != null) heatmaps.Load(heatmapData);
            space.MarkDirty();
        }

        public void OnBeforeSave()
        {
            grid.OnBeforeSave();
            nav.OnBeforeSave();
            peeppos.OnBeforeSave();
        }

        public void OnAfterLoad()
        {
            grid.OnAfterLoad();
            nav.OnAfterLoad();
            peeppos.OnAfterLoad();
            space.MarkDirty();
        }

        #endregion
    }
}
