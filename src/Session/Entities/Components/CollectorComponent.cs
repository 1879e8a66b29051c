/*
 * A trash collector. Units drop their daily trash into storage collectors of the same kind;
 * storage passes it on to a destroyer with room, and a destroyer empties itself at its hour.
 */
using System.Collections.Generic;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;

namespace Game.Session.Entities.Components
{
    public class CollectorComponent : BaseComponent
    {
        public CollectorConfig config { get { return _baseConfig as CollectorConfig; } }
        public CollectorData data { get { return _entity.data.collector; } }

        public float fractionOccupied { get { return config.capacity > 0f ? data.amount / config.capacity : 1f; } }

        public bool isAvailable
        {
            get { return _entity.enabled && !_entity.components.placement.NeedsToBeBuilt() && data.amount < config.capacity; }
        }

        // adds what fits; returns true if all of it fit
        public bool AddTrash(float amount)
        {
            float room = config.capacity - data.amount;
            float added = amount < room ? amount : room;
            data.amount += added;
            return added >= amount;
        }

        public Entity FindNextAvailableDestroyer()
        {
            return FindAvailable(config.item, CollectorConfig.UnitType.Destroyer);
        }

        public static Entity FindAvailable(TrashType item, CollectorConfig.UnitType type)
        {
            foreach (var e in Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values)
            {
                var c = e.components.collector;
                if (c != null && c.config.item == item && c.config.type == type && c.isAvailable) { return e; }
            }
            return null;
        }

        // true if a collector made from one of the templates is filled to capacity
        public static bool DoesFullRoomExist(List<string> templates)
        {
            foreach (var e in Game.ctx.entityman.GetCachedUnitEntitiesUnsafe().Values)
            {
                var c = e.components.collector;
                if (c != null && templates.Contains(e.config.template) && c.data.amount >= c.config.capacity) { return true; }
            }
            return false;
        }

        // a unit's daily trash: into storage, else straight into a destroyer
        public static TrashTransferResult Deliver(TrashType item, float amount)
        {
            Entity target = FindAvailable(item, CollectorConfig.UnitType.Storage) ?? FindAvailable(item, CollectorConfig.UnitType.Destroyer);
            if (target == null) { return TrashTransferResult.NoUnitsAvailable; }
            return target.components.collector.AddTrash(amount) ? TrashTransferResult.Ok : TrashTransferResult.AllUnitsFull;
        }

        public void Update()
        {
            if (_entity == null || !_entity.initialized || !_entity.enabled) { return; }
            if (config.type == CollectorConfig.UnitType.Destroyer)
            {
                if (Game.ctx.clock.DidLastFrameCrossHourOfDay(config.destroytime)) { data.amount = 0f; }
            }
            else if (data.amount > 0f && Game.ctx.clock.DidHourChangeOnLastFrame(0))
            {
                Entity destroyer = FindNextAvailableDestroyer();
                if (destroyer != null)
                {
                    var dc = destroyer.components.collector;
                    float room = dc.config.capacity - dc.data.amount;
                    float moved = data.amount < room ? data.amount : room;
                    dc.AddTrash(moved);
                    data.amount -= moved;
                }
            }
        }
    }
}
