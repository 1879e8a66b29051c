/*
 * Exposes the entity's navigation settings, which are null when the base config is not a
 * NavigationConfig.
 */
using Game.Session.Entities.Config;

namespace Game.Session.Entities.Components
{
    public class NavigationComponent : BaseComponent
    {
        public NavigationComponent()
        {
        }

        public NavigationConfig config { get { return _baseConfig as NavigationConfig; } }
    }
}
