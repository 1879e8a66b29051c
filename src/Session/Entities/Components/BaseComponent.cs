/*
 * Base of every entity component: a behaviour on the entity's game object that knows its entity
 * and the config it was made from, with the hooks the entity calls over its life.
 */
using UnityEngine;
using Game.Session.Entities.Config;

namespace Game.Session.Entities.Components
{
    public class BaseComponent : MonoBehaviour
    {
        protected Entity _entity;
        protected BaseConfig _baseConfig;

        public Entity entity { get { return _entity; } }

        // right after the entity and all its components are made
        public virtual void OnAfterCreated(Entity entity, BaseConfig config)
        {
            _entity = entity;
            _baseConfig = config;
        }

        // after the entity joins the board (new or loaded from a save)
        public virtual void OnAfterEntityAdded(bool loaded) { }

        // before the entity leaves the board (deleted, or the session shuts down)
        public virtual void OnBeforeEntityRemoved(bool shutdown) { }

        // before the entity's game object is destroyed
        public virtual void OnBeforeDestroyed() { }
    }
}
