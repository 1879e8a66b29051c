/*
 * Maps each notification type to its display settings through a cache that is created on the first
 * lookup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Services.Settings
{
	public class NotifDefinition
	{
		public Session.Entities.Components.NotifType type;
		public bool pulse;
		public Entities.Config.AnimationLayer layer = Entities.Config.AnimationLayer.Foreground;
		public float speed = 1.0f;
		public float size = 1.2f;

		public static bool Matcher(Session.Entities.Components.NotifType type, NotifDefinition config)
		{
			return config.type == type;
		}
	}

	public class NotifSettings
	{
		public List<NotifDefinition> entries;

		private Util.DictionaryCacheForList<Session.Entities.Components.NotifType, NotifDefinition> _cache;

		/// <summary>
		/// While entries is still unset, it logs an error and returns null before any cache exists,
		/// so a later call after loading builds the cache from the real list.
		/// </summary>
		public NotifDefinition Find(Session.Entities.Components.NotifType type)
		{
			if (entries == null)
			{
				Logger.Error("Prematurely queried notif settings: " + type);
				return null;
			}

			_cache = _cache ?? new Util.DictionaryCacheForList<Session.Entities.Components.NotifType, NotifDefinition>(entries, NotifDefinition.Matcher);

			return _cache.Get(type);
		}
	}
}
