/*
 * An empty space waiting for a tenant (the move-ins manager fills it); its config says which kind.
 */
using Game.Services.Settings;
using Game.Session.Entities.Config;

namespace Game.Session.Entities.Components
{
    public class EmptySpaceComponent : BaseComponent
    {
        public EmptySpaceConfig config { get { return _baseConfig as EmptySpaceConfig; } }
    }
}
