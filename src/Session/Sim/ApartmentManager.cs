using System.Collections.Generic;
using System.Collections;
using MideTra.Math;
using Game.Services;
using Game.Services.Settings;
using Game.Session.Entities;
using Game.Session.Entities.Data;
using Game.Util;
using Game.Systems.Events;

namespace Game.Session.Sim {
    public class ApartmentManager : SubManager<Sim.SimManager>, ISaveLoadObserver, ISaveLoadProvider {

        public ApartmentManager() : base() {
        }

        /// for testing, expose inner member
        public WaitListManager waitlists { get; private set; }

        public void Initialize (Sim.SimManager manager) {

            // setup members
            waitlists = new WaitListManager();
            waitlists.Initialize(this);

            // setup events
            Game.ctx.events.AddListener(GameEventType.ApartmentMoveIn, RemoveFromRentables);
            Game.ctx.events.AddListener(GameEventType.ApartmentMoveOut, AddToRentables);
            Game.ctx.events.AddListener(GameEventType.EntityConstructionFinish, OnConstructionFinish);
            Game.ctx.events.AddListener(GameEventType.EntityBeforeDestroyedByPlayer, OnDestroyedByPlayer);
        }

        public void Release () {

            // remove events
            Game.ctx.events.RemoveListener(GameEventType.ApartmentMoveIn, RemoveFromRentables);
            Game.ctx.events.RemoveListener(GameEventType.ApartmentMoveOut, AddToRentables);
            Game.ctx.events.RemoveListener(GameEventType.EntityConstructionFinish, OnConstructionFinish);
            Game.ctx.events.RemoveListener(GameEventType.EntityBeforeDestroyedByPlayer, OnDestroyedByPlayer);

            // release members
            waitlists.Release();
            waitlists = null;
        }

        private IRandom GetRng () {
            return Game.ctx.sim.player.GetRng("apts");
        }

        public ArchetypeDefinition FindArchetype (string name) {
            return Game.serv.globals.settings.residents.archetypes.FindOrNull(name);
        }

        public void DoHourlyUpdate () {
            waitlists.DoHourlyUpdate();
        }

        public ResidentSetData MakeResidentSet (Entity residence) {

            // find candidate archetype
            var archetype = this.FindAppropriateArchetype(residence);
            var def = this.FindArchetype(archetype);

            // check archetype validity
            if(def == null) {
                Logger.Error("Missing archetype with name: " + archetype);
                return null; // abort
            }

            // create set from definition
            var set = this.MakeResidentSet(archetype, def, residence);
            return set;
        }

        private string FindAppropriateArchetype (Entity residence) {

            // find candidate waitlist
            var waitlist = waitlists.FindWaitListForResidence(residence);
            if(waitlist == null) {
                Logger.Error("Can't find waitlist for " + residence.GetUniqueName());
                return null; // abort
            }

            // return choice
            return GetRng().PickElement(waitlist.archetypes);
        }

        private ResidentSetData MakeResidentSet (string archname, ArchetypeDefinition def, Entity residence) {

            // prepare new set
            var set = new ResidentSetData();
            set.archetype = archname;
            set.peeps = new List<ResidentData>();

            // fill set
            foreach(var ppl in def.people) {

                // generate number of people of this group
                var d = ppl.count.from;
                var e = ppl.count.to + 1;
                var n = residence.data.ident.rng.Generate(d, e);

                // generate not people in defined group
                for(int i = 0; i < n; i++) {
                    set.peeps.Add(this.MakeResident(archname, ppl, residence));
                }

                // expected number of people is sum of all generated groups
                set.tospawn += n;
            }

            // all done
            return set;
        }

        private ResidentData MakeResident (string archname, PeopleDefinition ppl, Entity residence) {
            IRandom rng = residence.data.ident.rng;

            // try to get all templates from pre-generated cache
            var templates = ppl.templategroups.GetCachedTemplates();
            if(templates == null) {
                Logger.Error("No cached templates for ppl def " + archname);
            }
            if(templates.Count == 0) {
                Logger.Error("Found zero templates for ppl def " + archname);
            }

            // pick one randomly
            var tmpl = rng.PickElement(templates);

            // make new resident data based on template
            var peep = new ResidentData() {
                tmpl = tmpl.ident.template,
                id = 0,
                gender = ppl.gender == Gender.U ? PeepData.MakeRandomGender(rng) : ppl.gender,
                adult = ppl.adult
            };
            return peep;
        }

        private void RemoveFromRentables (GameEvent gev) {

            // only list for empty are for rent
            var entity = Game.ctx.entityman.Find(gev.eid);
            if(entity != null) {
                waitlists.OnForRentStatusUpdated(entity, false);
            } else {
                Logger.Error("Failed to process apartment move in for null entity, id = " + gev.eid);
            }
        }

        private void AddToRentables (GameEvent gev) {

            // only list for empty apartments as for rent candidates
            var entity = Game.ctx.entityman.Find(gev.eid);
            if(entity != null) {
                waitlists.OnForRentStatusUpdated(entity, true);
            }
        }

        private void OnConstructionFinish (GameEvent gev) {

            var entity = Game.ctx.entityman.Find(gev.eid);
            if(entity != null && entity.components.residence != null && entity.components.residence.CanMoveInNow()) {
                waitlists.OnForRentStatusUpdated(entity, true);
            }
        }

        private void OnDestroyedByPlayer (GameEvent gev) {
            var eid = gev.eid;
            if(eid != 0) {
                waitlists.OnRemoved(eid);
            }
        }

        public void OnBeforeSave () {
            // nop
        }

        public void OnAfterLoad () {
            waitlists.RefreshForRentCache();
        }

        public Hashtable Save () {
            var save = new Hashtable();
            save.Add("waitlistdata", Game.serv.serializer.Serialize(waitlists.data, false));
            return save;
        }

        public void Load (Hashtable data) {
            data.DeserializeSingleKey<WaitListData>("waitlistdata", wld => { waitlists.data = wld; });
        }
    }

    /// <summary>
    /// Runtime data for all waitlists.
    /// </summary>
    public class WaitListData {

        /// <summary>
        /// Mapping of waitlist name to its runtime data
        /// </summary>
        public Dictionary<string, WaitListEntry> waiting = new Dictionary<string, WaitListEntry>();

        public WaitListData () {
        }

        /// <summary>
        /// Finds matching entry, or makes new one if it doesn't exist.
        /// </summary>
        public WaitListEntry GetOrMakeEntry (WaitListDefinition def) {
            WaitListEntry entry = waiting.FindOrNull(def.name);
            if (entry == null) {
                entry = new WaitListEntry();
                waiting[def.name] = entry;
            }
            return entry;
        }
    }

    /// <summary>
    /// Runtime data for a single waitlist.
    /// </summary>
    public class WaitListEntry {

        /// <summary>
        /// Current number of entities waiting in waitlist.
        /// </summary>
        public int waitingcount;

    }

    public class WaitListManager {

        // convenient access to globals
        static public ResidentsSettings settings { get { return Game.serv.globals.settings.residents; } }

        Dictionary<WaitListDefinition, HashSet<int>> _forrent;
        private static List<int> tmp_ids = new List<int>(64);
        public WaitListData data;

        public void Initialize (ApartmentManager manager) {
            this._forrent = new Dictionary<WaitListDefinition, HashSet<int>>();
            this.data = new WaitListData();
            foreach (var waitlist in settings.waitlists) {
                _forrent.Add(waitlist, new HashSet<int>());
                data.waiting.Add(waitlist.name, new WaitListEntry());
            }
        }

        public void Release () {
            DictionaryUtil.Clear<WaitListDefinition, int>(_forrent);
            _forrent = null;
            data = null;
        }

        /// returns RNG object for waitlists
        private IRandom GetRng () {
            return Game.ctx.sim.player.GetRng("waitlist");
        }

        internal void DoHourlyUpdate () {

            // add potential candidates to waitlist
            foreach (var kvp in data.waiting) {
                TryAddApplicantToWaitlist(kvp.Key, kvp.Value);
            }

            // try to move in those that were waiting
            foreach (var kvp in _forrent) {
                var def = kvp.Key;
                var ids = kvp.Value;
                if (ids.Count > 0) {
                    var entry = data.GetOrMakeEntry(def);
                    if (entry.waitingcount > 0) {
                        bool didmovein = TryMoveIn(ids);
                        if (didmovein) {
                            entry.waitingcount--;
                        }
                        // note if failed to move in, say due to floor efficiency
                        // it's also a lucky outcome because the apartment wasn't suitable
                        // so keep waiting in waitlist for some other residence
                    }
                }
            }
        }

        /// Find the waitlist definition that matches this residence configuration.
        internal WaitListDefinition FindWaitListForResidence(Entity entity) {
            var def = settings.FindWaitlistByTags(entity);
            return def;
        }

        /// try adding an applicant to a waitlist
        private void TryAddApplicantToWaitlist (string name, WaitListEntry waitlist) {

            // find waitlist definition and max waitlist count
            var def = settings.FindWaitlistByName(name);
            if (def == null) {
                Logger.Warning("Can't find waitlist named " + name);
                return; // abort
            }
            int max = (int) def.maxwaiting.Evaluate();

            // if there is still space in this waitlist, try to add applicant?
            if(waitlist.waitingcount < max) {

                // determine odds of adding an applicant to the waitlist
                var rng = GetRng().GenerateFloat();
                var probthreshold = def.hourlyprob.Evaluate();
                if(rng < probthreshold || Game.serv.globals.settings.cheats.forceinstantbuild) {

                    // apply applicant
                    waitlist.waitingcount += 1;
                }
            }
        }

        /// add or remove residence from for rent list based on status
        /// only add a residence if its game state is compatible with for rent status
        internal void OnForRentStatusUpdated (Entity e, bool addforrent) {
            var def = settings.FindWaitlistByTags(e);
            if (def == null) {
                return;
            }

            var ids = _forrent.FindOrNull(def);
            if (ids == null) {
                Logger.Error("Residence is missing a valid waitlist definition: " + e.GetUniqueName());
                return;
            }

            if (addforrent) {
                ids.Add(e.id);
            } else {
                ids.Remove(e.id);
            }
        }

        /// remove id from any lists it exists in
        internal void OnRemoved (int id) {

            // we could check if type is residence to save on overhead
            // but queries are expcted to small so we don't bother

            foreach(var elem in _forrent.Values) {
                elem.Remove(id);
            }
        }

        private bool TryMoveIn(HashSet<int> ids) {

            // pick a random id from pool of ids
            tmp_ids.AddRange(ids);
            var id = GetRng().PickElement(tmp_ids);
            tmp_ids.Clear();

            // verify target residence is still valid
            var target = Game.ctx.entityman.Find(id);
            if (target == null) {
                return false; // target is dead?
            }
            if (target.components.residence == null) {
                ids.Remove(id);
                return false;
            }

            // move into residence
            if (!target.components.residence.DoMoveIn()) {
                ids.Remove(id);
                return false;
            }

            ids.Remove(id);
            return true;
        }

        /// remake cache of all residences by for rent status
        internal void RefreshForRentCache () {
            foreach (var e in Game.ctx.entityman.GetAllEntities()) {
                if (e.components.residence != null && e.components.residence.CanMoveInNow()) {
                    var def = settings.FindWaitlistByTags(e);
                    var ids = _forrent.FindOrNull(def);
                    if (ids != null) {
                        ids.Add(e.id);
                    } else {
                        Logger.Error("Residence is missing a waitlist definition: " + e.GetUniqueName());
                    }
                }
            }
        }
    }
}
