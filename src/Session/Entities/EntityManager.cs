/*
 * Registry of the session's entities: templates read from the Entities data file, entity creation
 * from a template name, destruction, lookup by id, caches by kind/tag/template, and save/load of
 * the entities that live on the board (placed units, floors, trash, people).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Services;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;

namespace Game.Session.Entities
{
    /// <summary>
    /// Initialize must run before any other call. When loading, Load registers the saved entities
    /// and OnAfterLoad then adds them to the board.
    /// </summary>
    public class EntityManager : BaseManager, ISaveLoadProvider, ISaveLoadObserver
    {
        /// <summary>
        /// Templates are keyed by template name. A later definition with the same name replaces an
        /// earlier one.
        /// </summary>
        private Dictionary<string, EntityTemplate> _templates;
        /// <summary>
        /// Holds every registered entity by id. The caches below are kept in step with it by
        /// Register and Unregister only.
        /// </summary>
        private Dictionary<int, Entity> _entities;
        private Dictionary<int, Entity> _units;
        private HashSet<Entity> _peeps;
        private HashSet<Entity> _heatmaps;
        private HashSet<Entity> _docks;
        private Dictionary<string, HashSet<Entity>> _byTemplate;
        private Dictionary<string, HashSet<Entity>> _byTag;
        /// <summary>
        /// Holds entities that are registered by Load but not yet added to the board. They wait
        /// here until OnAfterLoad.
        /// </summary>
        private List<Entity> _pendingAdd;

        /// <summary>
        /// This is the next id to hand out. Create and Load raise it past every id they register.
        /// </summary>
        private int _nextid;

        public EntityManager()
        {
        }

        public override void Initialize(SessionContext ctx)
        {
            base.Initialize(ctx);
            _entities = new Dictionary<int, Entity>();
            _units = new Dictionary<int, Entity>();
            _peeps = new HashSet<Entity>();
            _heatmaps = new HashSet<Entity>();
            _docks = new HashSet<Entity>();
            _byTemplate = new Dictionary<string, HashSet<Entity>>();
            _byTag = new Dictionary<string, HashSet<Entity>>();
            _pendingAdd = new List<Entity>();
            // Ids start after INVALID_ID, so a new entity never gets the id that Find treats as
            // none.
            _nextid = Game.INVALID_ID + 1;
            LoadTemplates();
        }

        public override void Release()
        {
            // everything still alive goes away at shutdown (the board took it off first)
            foreach (var e in new List<Entity>(_entities.Values))
            {
                e.Destroy();
            }
            _entities.Clear();
            _units.Clear();
            _peeps.Clear();
            _heatmaps.Clear();
            _docks.Clear();
            _byTemplate.Clear();
            _byTag.Clear();
            _pendingAdd.Clear();
            // After this, Initialize must run again before any template lookup.
            _templates = null;
            base.Release();
        }

        private void LoadTemplates()
        {
            _templates = new Dictionary<string, EntityTemplate>();
            var defs = Game.serv.globals.entitydefs;
            // When there are no definitions, the template map stays empty and every lookup returns
            // null.
            if (defs == null)
                return;
            foreach (object def in defs)
            {
                var template = Game.serv.serializer.Deserialize<EntityTemplate>(def);
                // A template without a name can't be keyed, so it is skipped rather than stored.
                if (template == null || template.template == null)
                {
                    Logger.Warning("Skipping malformed entity template");
                    continue;
                }
                _templates[template.template] = template;
            }
        }

        #region templates

        public EntityTemplate FindTemplate(string name)
        {
            // A null key would throw in the dictionary, so a null name returns null here instead.
            if (name == null)
                return null;
            EntityTemplate template;
            _templates.TryGetValue(name, out template);
            return template;
        }

        public IEnumerable<EntityTemplate> GetAllTemplates()
        {
            // Returns the live value collection, not a copy.
            return _templates.Values;
        }

        public IEnumerable<EntityTemplate> GetCachedTemplatesByPrefix(string prefix)
        {
            // Builds a new list on each call. The match is ordinal, so it is case-sensitive, and
            // an empty prefix matches every template.
            var results = new List<EntityTemplate>();
            foreach (var pair in _templates)
            {
                if (pair.Key.StartsWith(prefix, StringComparison.Ordinal))
                    results.Add(pair.Value);
            }
            return results;
        }

        #endregion

        #region create / destroy

        // Makes an entity of the named template and adds it to the session; id 0 picks a new id.
        public Entity CreateByName(string name, int id = Game.INVALID_ID)
        {
            var template = FindTemplate(name);
            if (template == null)
            {
                Logger.Error("Unknown entity template: " + name);
                return null;
            }
            return Create(template, id);
        }

        public Entity Create(EntityTemplate template, int id = Game.INVALID_ID)
        {
            // For example, with _nextid at 5, an id of 0 gets 5 and moves the counter to 6. An
            // explicit id of 9 moves the counter to 10, and an explicit 3 leaves it unchanged.
            if (id == Game.INVALID_ID)
                id = _nextid++;
            else if (id >= _nextid)
                _nextid = id + 1;

            // Passing null data makes Entity.Create build fresh data for each config.
            var e = Entity.Create(id, template, null);
            Register(e);
            // Passing false marks the entity as new rather than loaded.
            e.Add(false);
            return e;
        }

        // Takes the entity out of the session; it is removed from the board first if still there.
        public void DestroyEntity(Entity e, bool destroyGameObject = true)
        {
            if (e == null)
                return;
            // An unregistered entity only triggers a warning, and teardown still goes ahead.
            if (!_entities.ContainsKey(e.id))
            {
                Logger.Warning("Destroying an entity that is not registered: " + e.GetUniqueName());
            }
            // Unregistering happens before Remove. During the components' removal callbacks, the
            // entity is therefore already gone from lookups and caches.
            Unregister(e);
            // Only entities that were added get Remove. A loaded entity still waiting in
            // _pendingAdd skips it.
            if (e.initialized)
                e.Remove(false);
            e.Destroy();
        }

        private void Register(Entity e)
        {
            _entities[e.id] = e;
            var config = e.config;
            // Cache membership follows which components the template produced, checked when the
            // entity is registered.
            if (e.components.unit != null)
                _units[e.id] = e;
            if (e.components.peep != null)
                _peeps.Add(e);
            if (e.components.heatmap != null)
                _heatmaps.Add(e);
            if (e.components.dock != null)
                _docks.Add(e);
            AddToSet(_byTemplate, config.template, e);
            // Tags are read only from the unit config, so entities that are not units never enter
            // the tag cache.
            if (config.unit != null && config.unit.tags != null)
            {
                foreach (string tag in config.unit.tags)
                    AddToSet(_byTag, tag, e);
            }
        }

        private void Unregister(Entity e)
        {
            _entities.Remove(e.id);
            _units.Remove(e.id);
            _peeps.Remove(e);
            _heatmaps.Remove(e);
            _docks.Remove(e);
            RemoveFromSet(_byTemplate, e.config.template, e);
            if (e.config.unit != null && e.config.unit.tags != null)
            {
                foreach (string tag in e.config.unit.tags)
                    RemoveFromSet(_byTag, tag, e);
            }
            // Dropping the entity from the pending list keeps OnAfterLoad from adding an entity
            // that was already destroyed.
            _pendingAdd.Remove(e);
        }

        /// <summary>
        /// A key's set is made on first use. A null key is ignored.
        /// </summary>
        private static void AddToSet(Dictionary<string, HashSet<Entity>> map, string key, Entity e)
        {
            if (key == null)
                return;
            HashSet<Entity> set;
            if (!map.TryGetValue(key, out set))
            {
                set = new HashSet<Entity>();
                map[key] = set;
            }
            set.Add(e);
        }

        private static void RemoveFromSet(Dictionary<string, HashSet<Entity>> map, string key, Entity e)
        {
            HashSet<Entity> set;
            // Emptied sets stay in the map. Once a key has been used, the by-tag and by-template
            // lookups can return an empty set instead of null.
            if (key != null && map.TryGetValue(key, out set))
                set.Remove(e);
        }

        #endregion

        #region queries

        public Entity Find(int id)
        {
            Entity e;
            // INVALID_ID returns null without touching the dictionary.
            if (id != Game.INVALID_ID && _entities.TryGetValue(id, out e))
                return e;
            return null;
        }

        public bool ContainsEntityWithId(int id)
        {
            return _entities.ContainsKey(id);
        }

        public IEnumerable<Entity> GetAllEntities()
        {
            return _entities.Values;
        }

        /// <summary>
        /// Returns the live dictionary. Callers must not change it, and it must not be enumerated
        /// across a Register or Unregister.
        /// </summary>
        public Dictionary<int, Entity> GetCachedUnitEntitiesUnsafe()
        {
            return _units;
        }

        public HashSet<Entity> GetCachedPeepEntitiesUnsafe()
        {
            return _peeps;
        }

        public HashSet<Entity> GetCachedHeatmapEntitiesUnsafe()
        {
            return _heatmaps;
        }

        public HashSet<Entity> GetCachedDockEntitiesUnsafe()
        {
            return _docks;
        }

        // null when no unit has that tag
        public HashSet<Entity> GetCachedUnitsByTagUnsafe(string tag)
        {
            HashSet<Entity> set;
            return tag != null && _byTag.TryGetValue(tag, out set) ? set : null;
        }

        // null when no entity of that template exists
        public HashSet<Entity> GetCachedEntitiesByTemplateUnsafe(string template)
        {
            HashSet<Entity> set;
            return template != null && _byTemplate.TryGetValue(template, out set) ? set : null;
        }

        public bool UnitExistsByTemplate(string template)
        {
            var set = GetCachedEntitiesByTemplateUnsafe(template);
            if (set == null)
                return false;
            foreach (var e in set)
            {
                // Only enabled entities that have a unit component count. A disabled entity of
                // that template doesn't.
                if (e.enabled && e.components.unit != null)
                    return true;
            }
            return false;
        }

        #endregion

        #region save / load

        // Board entities are kept: placed ones (units, floors, trash...) and people. Cursors,
        // backdrop pieces, clouds and the like are remade by their owners.
        private static bool IsSaved(Entity e)
        {
            // People are saved wherever they are. Every other entity is saved only while it is
            // placed and inserted into the grid.
            if (e.components.peep != null)
                return true;
            return e.components.placement != null && e.data.placement != null && e.data.placement.inserted;
        }

        public Hashtable Save()
        {
            var list = new ArrayList();
            foreach (var e in _entities.Values)
            {
                if (IsSaved(e))
                    list.Add(Game.serv.serializer.Serialize(e.data, false));
            }
            // nextid is saved along with the entities, so ids handed out after loading stay above
            // the saved ones.
            return new Hashtable {
                { "nextid", _nextid },
                { "entities", list },
            };
        }

        public void Load(Hashtable data)
        {
            // Taking the maximum keeps the higher of the counter already reached and the saved
            // one.
            SaveLoadUtils.DeserializeSingleKey<int>(data, "nextid", id => { _nextid = Math.Max(_nextid, id); });
            // entities made before the load (backdrop, clouds) move to ids after the saved ones, which keep theirs
            foreach (var e in new List<Entity>(_entities.Values))
            {
                // Entities are unregistered before renumbering because the registry and caches are
                // keyed by the old id. For example, entities 1..3 with a saved nextid of 40 become
                // 40, 41 and 42, and the counter ends at 43.
                Unregister(e);
                e.Renumber(_nextid++);
                Register(e);
            }
            var list = data["entities"] as ArrayList;
            // Without an entity list, only the id counter and the renumbering take effect.
            if (list == null)
                return;
            foreach (object item in list)
            {
                var edata = Game.serv.serializer.Deserialize<EntityData>(item);
                // An entry that doesn't deserialize is skipped without a warning.
                if (edata == null)
                    continue;
                var template = FindTemplate(edata.template);
                if (template == null)
                {
                    Logger.Warning("Dropping saved entity of unknown template: " + edata.template);
                    continue;
                }
                // A saved id that is already taken is dropped, so the entity holding that id keeps
                // it.
                if (_entities.ContainsKey(edata.id))
                {
                    Logger.Warning("Dropping saved entity with a duplicate id: " + edata.id);
                    continue;
                }
                // The saved data object is kept as is. Entity.Create only adds data objects for
                // configs that have none.
                var e = Entity.Create(edata.id, template, edata);
                // Raising the counter here keeps later Create calls from reusing a loaded id.
                if (edata.id >= _nextid)
                    _nextid = edata.id + 1;
                Register(e);
                // The entity is registered but not added. Components get OnAfterEntityAdded only
                // in OnAfterLoad, once every saved entity exists.
                _pendingAdd.Add(e);
            }
        }

        public void OnBeforeSave()
        {
        }

        // Loaded entities join the board once every member's data is back.
        public void OnAfterLoad()
        {
            // The loop runs over a copy and the list is cleared first. If an Add callback creates
            // or destroys entities, the loop stays valid.
            var pending = new List<Entity>(_pendingAdd);
            _pendingAdd.Clear();
            foreach (var e in pending)
            {
                // Passing true tells the components that the data came from a save.
                e.Add(true);
            }
        }

        #endregion
    }
}
