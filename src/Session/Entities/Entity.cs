/*
 * One thing of the session (unit, floor, person, cursor, cloud...): an id, the template it was made
 * from, its saved data, and the components its template's configs ask for, on one game object.
 * The entity manager drives its life: Create, Add (joins the board), Remove, Destroy.
 */
using System.Reflection;
using UnityEngine;
using MideTra.Util;
using Game.Session.Entities.Components;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;

namespace Game.Session.Entities
{
    public class Entity
    {
        public int id { get; private set; }
        public EntityTemplate config { get; private set; }
        public EntityData data { get; private set; }
        public EntityComponents components { get; private set; }
        public GameObject go { get; private set; }
        public Listeners<EntityEventType> events { get; private set; }

        // true between Add and Remove
        public bool initialized { get; private set; }

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) { return; }
                _enabled = value;
                events.Invoke(value ? EntityEventType.EntityEnabled : EntityEventType.EntityDisabled);
            }
        }

        private bool _enabled = true;

        private Entity() { }

        public string GetUniqueName()
        {
            return (config != null ? config.template : "?") + "#" + id;
        }

        public override string ToString() { return GetUniqueName(); }

        internal void Renumber(int id) { this.id = data.id = id; }

        /*
            Makes the entity and one component per config of the template. data is the saved data
            when loading, or null for a new entity (then a fresh data set is made for its configs).
        */
        public static Entity Create(int id, EntityTemplate template, EntityData data, Transform parent = null)
        {
            var entity = new Entity();
            entity.id = id;
            entity.config = template;
            entity.data = data ?? new EntityData();
            entity.data.id = id;
            entity.data.template = template.template;
            entity.events = new Listeners<EntityEventType>();
            entity.components = new EntityComponents();

            var go = (template.sprite != null) ? GameObject.CreatePrimitive(PrimitiveType.Quad) : new GameObject();
            go.name = entity.GetUniqueName();
            if (parent != null) { go.transform.SetParent(parent, false); }
            entity.go = go;

            // config field X -> component field X -> data field X (same names)
            foreach (var slot in EntityTemplate.Slots)
            {
                var cfg = slot.config.GetValue(template) as BaseConfig;
                if (cfg == null) { continue; }
                if (slot.data != null && slot.data.GetValue(entity.data) == null)
                {
                    slot.data.SetValue(entity.data, System.Activator.CreateInstance(slot.data.FieldType));
                }
                var comp = go.AddComponent(slot.component.FieldType) as BaseComponent;
                slot.component.SetValue(entity.components, comp);
            }

            foreach (var slot in EntityTemplate.Slots)
            {
                var comp = slot.component.GetValue(entity.components) as BaseComponent;
                if (comp != null) { comp.OnAfterCreated(entity, slot.config.GetValue(template) as BaseConfig); }
            }
            return entity;
        }

        // the entity joins the board; loaded is true when its data came from a save
        public void Add(bool loaded)
        {
            ForEachComponent(c => c.OnAfterEntityAdded(loaded));
            initialized = true;
        }

        // the entity leaves the board
        public void Remove(bool shutdown)
        {
            initialized = false;
            ForEachComponent(c => c.OnBeforeEntityRemoved(shutdown));
        }

        public void Destroy()
        {
            ForEachComponent(c => c.OnBeforeDestroyed());
            events.Clear();
            if (go != null) { go.SetActive(false); UnityEngine.Object.Destroy(go); }
            go = null;
        }

        public void ForEachComponent(System.Action<BaseComponent> proc)
        {
            foreach (var slot in EntityTemplate.Slots)
            {
                var comp = slot.component.GetValue(components) as BaseComponent;
                if (comp != null) { proc(comp); }
            }
        }
    }
}
