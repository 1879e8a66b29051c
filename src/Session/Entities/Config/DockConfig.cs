/*
 * Loading dock settings: the dock kind, whether the entity provides bays or consumes one, and how
 * many bays it provides.
 */
namespace Game.Session.Entities.Config
{
    public class DockConfig : BaseConfig
    {
        public enum Type
        {
            Storage,
            Custodian,
        }

        public enum Action
        {
            Provides,
            Consumes,
        }

        public Type type;
        public Action action;
        public int amount;

        public static bool IsProvider(Entity e) { return e.config.dock != null && e.config.dock.action == Action.Provides; }
        public static bool IsConsumer(Entity e) { return e.config.dock != null && e.config.dock.action == Action.Consumes; }
    }
}
