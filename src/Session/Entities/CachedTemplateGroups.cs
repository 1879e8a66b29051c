/*
 * Turns this list of name prefixes into entity templates on the first GetCachedTemplates call and
 * keeps that result, so later changes to the prefixes do not change it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Game.Session.Entities.Config;

namespace Game.Session.Entities {
	public class CachedTemplateGroups : List<string> {
		public CachedTemplateGroups() {
		}
		
		public List<EntityTemplate> GetCachedTemplates() {
			if (_cached == null) {
				_cached = new List<EntityTemplate>();
				FindTemplatesByPrefixes(this, _cached);
			}
			return _cached;
		}

		private static void FindTemplatesByPrefixes(List<String> prefixes, List<EntityTemplate> results) {
			for (int i=0, c=prefixes.Count; i<c; ++i) {
				tmpl_hash.UnionWith (Game.ctx.entityman.GetCachedTemplatesByPrefix(prefixes[i]));
			}
			results.AddRange (tmpl_hash);
			tmpl_hash.Clear ();
		}
		
		private List<EntityTemplate> _cached;
		/// <summary>
		/// Shared scratch set that drops templates matched by more than one prefix; it is cleared
		/// after each use so the next call starts empty.
		/// </summary>
		private static HashSet<EntityTemplate> tmpl_hash = new HashSet<EntityTemplate>();
	}
}
