/*
 * A set of entities that changes only when a config is given; both methods return the HashSet
 * result, or false without touching the set.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Game.Session.Entities.Config;

namespace Game.Session.Entities
{
	public class EntityWithConfigCache<C> : HashSet<Entity> where C:BaseConfig
	{
		public bool AddIfConfigPresent(Entity e, C config)
		{
			// The cast to UnityEngine.Object makes this use Unity's null test, so a destroyed
			// config also counts as absent.
			bool flag = (UnityEngine.Object)config != null;
			bool result;
			if (flag)
			{
				result = base.Add(e);
			}
			else
			{
				result = false;
			}
			return result;
		}

		public bool RemoveIfConfigPresent(Entity e, C config)
		{
			bool flag = (UnityEngine.Object)config != null;
			if (flag)
			{
				bool value = base.Remove(e);
				return value;
			}
			bool result = false;
			return result;
		}
	}
}
