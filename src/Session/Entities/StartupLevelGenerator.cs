/*
 * Builds the starting layout of a new game when the event for a game started without loading
 * arrives. It lays two rows of floor and places stairs, a support entity, two electrical entities
 * and a bus stop. Each entity goes through the same steps: create, start building, then send the
 * after-created-by-player event with its id and position. Listening starts in Initialize and stops
 * in Release.
 */
using System;
using System.Collections.Generic;
using Game.Systems.Events;
using Game.Session.Sim;
using Game.Session.Assets;
using Game.Session.Board;
using Game.UI.Session;

namespace Game.Session.Entities {
    /// <summary>
    /// New game start: pre-generate the starting floors and the basic entities of the building.
    /// </summary>
    public class StartupLevelGenerator : BaseManager {
        public StartupLevelGenerator() {
        }

        /// <summary>
        /// Declares the material, board and HUD managers as this manager's dependencies.
        /// </summary>
        public override List<Type> GetManagerDependencies() {
            return new List<Type> { typeof(MaterialManager), typeof(BoardManager), typeof(HUDManager) };
        }

        public override void Initialize(SessionContext ctx) {
            base.Initialize(ctx);

            // Listens only for a game started without loading, so a loaded save keeps its own
            // board and none of this runs.
            Game.ctx.events.AddListener(GameEventType.GameStartedWithoutLoading, this.InitNewGameBoard);
        }

        public override void Release() {
            Game.ctx.events.RemoveListener(GameEventType.GameStartedWithoutLoading, this.InitNewGameBoard);

            base.Release();
        }

        /// <summary>
        /// Lays floor on rows 0 and -1 across columns -9 to 7, 17 cells per row and 34 in all, then
        /// places each starting entity at a fixed position on those rows.
        /// </summary>
        private void InitNewGameBoard(GameEvent gev) {
            // The floors will likely be more interesting later.
            for (int row = 0; row >= -1; row--) {
                for (int col = -9; col < 8; col++) {
                    Game.ctx.board.grid.AddFloor(new GridPos(col, row), true);
                }
            }

            // Always make the building start with staircases on the left side.
            Entity stairsEntity = Game.ctx.board.CreateEntity(PATH_STAIRS, STAIRS_POS, true);
            // Each placement starts construction and then sends EntityAfterCreatedByPlayer with
            // the id and position, the same steps used for every entity below.
            stairsEntity.components.placement.StartBuilding(true);
            Game.ctx.events.Send(GameEventType.EntityAfterCreatedByPlayer, stairsEntity.id, STAIRS_POS);

            // Support entity on the right side.
            Entity constructEntity = Game.ctx.board.CreateEntity(SUPPORT_CONSTRUCTION, CONSTRUCTION_POS, true);
            constructEntity.components.placement.StartBuilding(true);
            Game.ctx.events.Send(GameEventType.EntityAfterCreatedByPlayer, constructEntity.id, CONSTRUCTION_POS);

            // Electrical entities
            Entity meterEntity = Game.ctx.board.CreateEntity(PM1, POWERMETER_POS, true);
            meterEntity.components.placement.StartBuilding(true);
            Game.ctx.events.Send(GameEventType.EntityAfterCreatedByPlayer, meterEntity.id, POWERMETER_POS);

            Entity transformerEntity = Game.ctx.board.CreateEntity(CL_ELECTRICAL, TRANSFORMER_POS, true);
            transformerEntity.components.placement.StartBuilding(true);
            Game.ctx.events.Send(GameEventType.EntityAfterCreatedByPlayer, transformerEntity.id, TRANSFORMER_POS);

            // bus stop
            GridPos busstopPos = new GridPos(Game.ctx.board.grid.mapleft + 1, 0);
            // The bus stop's column comes from the grid's left edge instead of the fixed floor
            // span: one cell in from mapleft, on row 0.
            Entity busstopEntity = Game.ctx.board.CreateEntity(SP_BUSSTOP, busstopPos, true);
            busstopEntity.components.placement.StartBuilding(true);
            Game.ctx.events.Send(GameEventType.EntityAfterCreatedByPlayer, busstopEntity.id, busstopPos);
        }

        /// <summary>
        /// These positions fall inside the floor laid above, with the stairs in the leftmost column
        /// -9 and the transformer in the rightmost column 7.
        /// </summary>
        private static GridPos   STAIRS_POS       = new GridPos(-9, -1);
        private static GridPos   CONSTRUCTION_POS = new GridPos(-5, -1);
        private static GridPos   POWERMETER_POS   = new GridPos(6, -1);
        private static GridPos   TRANSFORMER_POS  = new GridPos(7, 0);

        /// <summary>
        /// Template names passed to CreateEntity.
        /// </summary>
        private static string PATH_STAIRS     = "path-stairs";
        private static string SUPPORT_CONSTRUCTION = "support-construction";
        private static string PM1                  = "closet-powermeter-l1";
        private static string CL_ELECTRICAL        = "closet-electrical";
        private static string SP_BUSSTOP           = "spawner-busstop";
    }
}
