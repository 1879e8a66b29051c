/*
 * Spawner settings (bus stop, entrances): where on the entity people appear, relative to its root,
 * and the visitors who come through it to the open units of a tag, with a chance per hour.
 */
using System.Collections.Generic;

namespace Game.Session.Entities.Config
{
    public class SpawnerConfig : BaseConfig
    {
        public class Visitors
        {
            public string tag;
            public string template;
            public float perhour;
        }

        public float dx = 0.5f;
        public float dy;
        public List<Visitors> visitors;
    }
}
