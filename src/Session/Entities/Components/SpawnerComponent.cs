/*
 * A place people arrive at and leave from (bus stop, entrances): gives its spawn point.
 */
using Game.Session.Board;
using Game.Session.Entities.Config;

namespace Game.Session.Entities.Components
{
    public class SpawnerComponent : BaseComponent
    {
        public SpawnerConfig config { get { return _baseConfig as SpawnerConfig; } }

        public GridPosF? GetSpawnPoint()
        {
            var pos = _entity.components.placement.GetGridPosition(false);
            if (pos == null) { return null; }
            return new GridPosF(pos.Value.x + config.dx, pos.Value.y + config.dy);
        }
    }
}
