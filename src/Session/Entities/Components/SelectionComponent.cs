/*
 * Marks an entity as pickable by a tap; its config says how.
 */
using Game.Session.Entities.Config;

namespace Game.Session.Entities.Components
{
    public class SelectionComponent : BaseComponent
    {
        public SelectionConfig config { get { return _baseConfig as SelectionConfig; } }
    }
}
