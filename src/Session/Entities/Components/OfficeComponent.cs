/*
 * Subscribes a handler to its own entity's events after creation and unsubscribes it before
 * destruction; the handler switches on the entity's enable and disable events.
 */
using Game.Session.Entities.Config;

namespace Game.Session.Entities.Components
{
    public class OfficeComponent : BaseComponent
    {
        public OfficeComponent()
        {
        }

        public OfficeConfig config { get { return _baseConfig as OfficeConfig; } }

        public override void OnAfterCreated(Entity entity, BaseConfig config)
        {
            base.OnAfterCreated(entity, config);
            // The subscription is paired with the removal in OnBeforeDestroyed, so the entity's
            // event list holds no handler from a destroyed component.
            entity.events.Add(OnEntityEvent);
        }

        public override void OnBeforeDestroyed()
        {
            entity.events.Remove(OnEntityEvent);
            base.OnBeforeDestroyed();
        }

        private void OnEntityEvent(EntityEventType type)
        {
            switch (type)
            {
                case EntityEventType.EntityDisabled: break;
                case EntityEventType.EntityEnabled: break;
            }
        }
    }
}
