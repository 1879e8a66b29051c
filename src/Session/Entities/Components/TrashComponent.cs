/*
 * Marks trash left on the board (after a move-out or relocation); support workers haul it away.
 */
using Game.Session.Entities.Config;

namespace Game.Session.Entities.Components
{
    public class TrashComponent : BaseComponent
    {
        public TrashConfig config { get { return _baseConfig as TrashConfig; } }
    }
}
