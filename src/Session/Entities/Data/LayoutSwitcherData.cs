/*
 * Saved state of a layout switcher: the picked layout name and the current layout state.
 */
using Game.Session.Assets;

namespace Game.Session.Entities.Data
{
    public class LayoutSwitcherData
    {
        public string layoutname;
        public LayoutType currenttype = LayoutType.Open;
    }
}
