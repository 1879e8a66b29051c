/*
 * Loads the Entities, Settings and Layouts data files asynchronously and signals readiness once
 * all three have arrived. Each load callback stores its own result and then calls TryCompletion,
 * which calls Send only when entity definitions, settings and layouts are all non-null, so the
 * three loads may finish in any order. Serializer factories and implicit namespaces are registered
 * before any load starts, because deserializing the settings and layouts depends on them.
 */
using System;
using System.Collections;
using Game.Services.Settings;
using Game.Session.Entities.Config;
using Game.Util;
using Game.Entities;
using Game.Services;

namespace Game.Services {
    public class GlobalSettingsService : AbstractSender, IAsyncService
    {
		public ArrayList entitydefs;
        public Settings.GlobalSettings settings;
        public LayoutSettings layouts;

        public void Initialize()
        {
			// important! register structs (BoardSize) before entities
			EntityTemplate.RegisterFactories(Game.serv.serializer);
			EntityTemplate.RegisterImplicitNamespaces(Game.serv.serializer);

            SteamingAssetsUtil.LoadAndParseSION("Entities", OnEntitiesLoaded);
            SteamingAssetsUtil.LoadAndParseSION("Settings", OnSettingsLoaded);
            SteamingAssetsUtil.LoadAndParseSION("Layouts", OnLayoutsLoaded);
        }
        private void OnEntitiesLoaded(Hashtable data)
        {
            entitydefs = data["entities"] as ArrayList;
            TryCompletion();
        }
        private void OnSettingsLoaded(Hashtable data)
        {
            settings = Game.serv.serializer.Deserialize<Settings.GlobalSettings>(data);
            TryCompletion();
        }
        private void OnLayoutsLoaded(Hashtable data)
        {
            layouts = Game.serv.serializer.Deserialize<LayoutSettings>(data);
            TryCompletion();
        }
        private void TryCompletion()
        {
            // Forces a garbage collection after each parsed file, including the final one, before
            // the readiness check.
            GC.Collect();
			if (entitydefs != null && settings != null && layouts != null) {
				Send();
			}
        }
        public void Release()
        {
            entitydefs = null;
        }
    }
}
