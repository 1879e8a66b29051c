/*
 * Layout switcher settings: how the entity picks its layout when built.
 */
namespace Game.Session.Entities.Config
{
    public class LayoutSwitcherConfig : BaseConfig
    {
        public LayoutSelector selector;
    }
}
