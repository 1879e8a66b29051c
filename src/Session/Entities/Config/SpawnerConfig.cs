/*
 * Spawner settings (bus stop, entrances): where on the entity people appear, relative to its root.
 */
namespace Game.Session.Entities.Config
{
    public class SpawnerConfig : BaseConfig
    {
        public float dx = 0.5f;
        public float dy;
    }
}
