/*
 * Defines resident archetypes by name and the wait lists that draw on them. A wait list is found
 * either by name, through a lazily built cache, or by matching an entity's unit tags against each
 * list's tags in list order.
 */
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Systems;
using Game.Systems.Requirements;
using Game.Systems.Values;
using Game.Util;
using MideTra.Math;
using System.Collections.Generic;
using System.Diagnostics;

namespace Game.Services.Settings
{
	public class ResidentsSettings
	{
		public Dictionary<string, ArchetypeDefinition>	archetypes = new Dictionary<string, ArchetypeDefinition>();
		public List<WaitListDefinition>					waitlists = new List<WaitListDefinition>();

		private DictionaryCacheForList<string, WaitListDefinition> _waitlistcache;

		public WaitListDefinition FindWaitlistByName(string waitlistname)
		{
			if (waitlists == null)
			{
				Logger.Error("Prematurely queried resident settings: " + waitlistname);

				return null;
			}

			_waitlistcache = _waitlistcache ?? new DictionaryCacheForList<string, WaitListDefinition>(waitlists, WaitListDefinition.Matcher);

			return _waitlistcache.Get(waitlistname);
		}

		/// <summary>
		/// Returns the first wait list that shares at least one tag with the entity's unit, so list
		/// order settles overlaps. For example, with unit tags {office} and lists A {shop} then B
		/// {office, retail}, B is returned. Logs a warning and returns null when the unit or its
		/// tags are missing.
		/// </summary>
		public WaitListDefinition FindWaitlistByTags(Session.Entities.Entity entity)
		{
			if (entity.config.unit == null || entity.config.unit.tags == null)
			{
				Logger.Warning($"Invalid entity passed to resident settings: {entity.GetUniqueName()}");

				return null;
			}

			TagList tags = entity.config.unit.tags;

			for (int i = 0, count = waitlists.Count; i < count; i++)
			{
				WaitListDefinition wld = waitlists[i];

				if (wld.tags.ContainsAtLeastOneOf(tags))
				{
					return wld;
				}
			}

			return null;
		}
	}

	public class ArchetypeDefinition
	{
		public List<PeopleDefinition> people;

		/// <summary>
		/// Returns true as soon as one person entry is not an adult; null or all-adult people give
		/// false.
		/// </summary>
		public bool HasChildren()
		{
			if(people != null)
			{
				for(int i = 0, count = people.Count; i < count; i++)
				{
					if(!people[i].adult)
					{
						return true;
					}
				}
			}

			return false;
		}
	}

	public class PeopleDefinition
	{
		public CachedTemplateGroups templategroups;
		/// <summary>
		/// Defaults to gender U and adult true, so an entry counts as an adult unless it says
		/// otherwise.
		/// </summary>
		public Gender gender = Gender.U;
		public RandomRange count;
		public bool adult = true; 
	}

	public class WaitListDefinition
	{
		public string name;
		public string locdesc;
		public TagList tags;
		public List<string> archetypes;
		public GameStateModifierConfig hourlyprob;
		public GameStateModifierConfig maxwaiting;
		
		public static bool Matcher(string defname, WaitListDefinition def)
		{
			return def.name == defname;
		}
	}
}
