/*
 * Quest definitions carry start and end cash, grants, actions, goals and two requirement sets.
 * QuestSettings finds a definition by id through a cache built on the first lookup. It also holds
 * modifier configs for the maximum number of active quests and for a cancel multiplier.
 */
using System.Collections.Generic;
using Game.Session.Quests;
using Game.Systems.Grants;
using Game.Systems.Requirements;
using Game.Systems.Values;
using Game.Util;
using MideTra.Math;
using Game.AI;

namespace Game.Services.Settings
{
	[System.Diagnostics.DebuggerDisplay("QuestDef: {id}")]
	public class QuestDefinition
	{
		public string id;
		public bool starter;
		public bool mandatory;
		public string locname;
		public string locdesc;
		public string locicon;
		public int startcash;
		public int endcash;
		public Grants endgrants;
		/// <summary>
		/// Both requirement sets start empty rather than null, so a definition without them still
		/// has objects to check.
		/// </summary>
		public GameStateRequirements visreqs = new GameStateRequirements();
		public GameStateRequirements reqs = new GameStateRequirements();
		public List<GameAction> startactions;
		public List<GameAction> endactions;
		public List<BaseGoal> goals = new List<BaseGoal>();

		public static bool Matcher(string id, QuestDefinition item)
		{
			return id == item.id;
		}
	}

	public class QuestSettings
	{
		private DictionaryCacheForList<string, QuestDefinition> _itemcache;

		public List<QuestDefinition> items;
		public List<string> globalimports;
		public GameStateModifierConfig maxactive = new GameStateModifierConfig();
		public GameStateModifierConfig questcancelmultiplier = new GameStateModifierConfig();

		/// <summary>
		/// Logs an error and returns null while items is unset, without creating the cache.
		/// </summary>
		public QuestDefinition FindItem(string id)
		{
			if(items == null)
			{
				Logger.Error("Prematurely quering quests");

				return null;
			}

			_itemcache = _itemcache ?? new DictionaryCacheForList<string, QuestDefinition>(items, QuestDefinition.Matcher);

			return _itemcache.Get(id);
		}
	}
}
