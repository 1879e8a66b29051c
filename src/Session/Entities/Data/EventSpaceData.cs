/*
 * Saved state of an event space: ready for an event, hosting one, or dirty after one.
 */
using Game.Session.Entities.Components;

namespace Game.Session.Entities.Data
{
    public class EventSpaceData
    {
        public EventSpaceComponent.State state = EventSpaceComponent.State.Ready;
    }
}
