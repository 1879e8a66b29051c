/*
 * Defines hotel guest pools, room types, event performers and hotel goals, plus a table of points
 * per peep thought. Each definition type has a static Matcher that compares a key with its id
 * field. HotelSettings passes each matcher, with the matching list, to a DictionaryCacheForList
 * that is created on the first lookup and reused by every later one. Thought scores use a plain
 * dictionary, built once from the list with a dedicated PeepThought comparer.
 */
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Session.Quests;
using Game.Systems;
using Game.Systems.Requirements;
using Game.Systems.Values;
using Game.UI.Session;
using Game.Util;
using MideTra.Math;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Game.Services.Platform;
using Game.Session.Sim;

namespace Game.Services.Settings
{
	[DebuggerDisplay("HotelGuestDef: {id}")]
	public class HotelGuestDef
	{
		public string				id;
		public GameStateModifierConfig		maxspend			= new GameStateModifierConfig();
		public List<int>					guestcount;
		public Dictionary<string,float>		roomscores			= new Dictionary<string, float>();
		public List<string>					npctemplates		= new List<string>();
		public RandomRangeF					checkinhour;
		public GameStateModifierConfig		refillmin			= new GameStateModifierConfig();
		public GameStateModifierConfig		refillmax			= new GameStateModifierConfig();
		public bool							performer			= false;
		public List<int>					staydays;
		public List<HeatmapThoughtCheck>	heatmapthoughts;

		/// <summary>
		/// Picks one entry of guestcount with the given generator, so the list holds the allowed
		/// counts themselves rather than bounds.
		/// </summary>
		public int GetRandomGuestCount(IRandom rng)
		{
			return rng.PickElement(guestcount);
		}

		/// <summary>
		/// Picks the same way as GetRandomGuestCount, over staydays.
		/// </summary>
		public int GetRandomStayDays(IRandom rng)
		{
			return rng.PickElement(staydays);
		}

		/// <summary>
		/// Serves as the key matcher for the guest-pool cache by comparing the template string with
		/// id.
		/// </summary>
		public static bool Matcher(string template, HotelGuestDef def)
		{
			return template == def.id;
		}
	}

	[DebuggerDisplay("HotelRoomDef: {id}")]
	public class HotelRoomDef
	{
		public string					roomtemplate;
		public int						maxguestcount;
		public GameStateModifierConfig	dailyrate;
		public List<ServiceRequestConfig> needservices;	// the rest of the exchange (utilities) are auto-determined at activation by the full authority of room

		/// <summary>
		/// Room definitions have no separate id field; the room template stands in as the id, and
		/// Matcher compares against it too.
		/// </summary>
		public string id { get { return roomtemplate; } }

		/// <summary>
		/// Looks the template up in the entity manager and returns the localized unit name, or
		/// "???" when the template is missing or has no unit.
		/// </summary>
		public string GetRoomName()
		{
			EntityTemplate config = Game.ctx.entityman.FindTemplate(this.roomtemplate);
			return config != null && config.unit != null ? Loc.Get(config.unit.locname) : "???";
		}

		public static bool Matcher(string template, HotelRoomDef def)
		{
			return template == def.roomtemplate;
		}
	}

	public class PerformerDef
	{
		public string					id;
		public GameStateModifierConfig	dailyrefill		= new GameStateModifierConfig();
		public List<PerformerType>		performers		= new List<PerformerType>();
		public GameStateRequirements	reqs			= new GameStateRequirements();
		public GameStateModifierConfig	cashcost		= new GameStateModifierConfig();
		public GameStateModifierConfig  cashcostplusminus = new GameStateModifierConfig();
		public List<TokenCost>			tokencosts		= new List<TokenCost>();
		public List<string>				roomtemplates	= new List<string>();
		public List<string>				guestpools;
		public List<string>				visitors		= new List<string>();
		public int						daysinadvance;
		/// <summary>
		/// Defaults to a range from 1 to 2 when not configured.
		/// </summary>
		public RandomRangeF				daysonlist		= new RandomRangeF(1,2);
		public GameStateModifierConfig	minpeeps		= new GameStateModifierConfig();
		public GameStateModifierConfig	maxpeeps		= new GameStateModifierConfig();
		public GameStateModifierConfig	ticketprice		= new GameStateModifierConfig();
		public FloatMapper				pricetopeepconversion = new FloatMapper();
		public float					eventstarthour;
		public float					eventlengthhours;
		public TagList					tags			= new TagList();
		public List<string>				eventspaces		= new List<string>();

		public class TokenCost
		{
			public TokenType				token	= TokenType.Buzz;
			public GameStateModifierConfig	cost	= new GameStateModifierConfig();

			/// <summary>
			/// Evaluates the cost modifier and rounds it to the nearest integer before the cast, so
			/// 2.7 becomes 3 instead of being truncated to 2.
			/// </summary>
			public int GetCostRounded()
			{
				return (int)Math.Round(cost.Evaluate());
			}
		}

		public class PerformerType
		{
			public string	performerpool;
			public string	locpattern;
			public string	loccat;
			public Gender	gender;
		}

		/// <summary>
		/// Returns false when tags is null; otherwise checks for the "entertainment" tag.
		/// </summary>
		public bool IsEntertainer()
		{
			return tags != null && tags.Contains("entertainment");
		}

		public static bool Matcher(string id, PerformerDef def)
		{
			return id == def.id;
		}
	}

	public class HotelGoalDef
	{
		public BaseGoal goal;
		public int		prestige;
		public string	ticker;

		/// <summary>
		/// Matches on the id of the embedded goal, so each entry searched needs a non-null goal.
		/// </summary>
		public static bool Matcher(string id, HotelGoalDef def)
		{
			return id == def.goal.id;
		}
	}

	public class HotelSettings
	{
		/// <summary>
		/// Pairs a peep thought with the points FindThoughtScore returns for it.
		/// </summary>
		public class ThoughtScoreDef
		{
			public PeepThought thought;
			public float points;
		}

		public List<HotelRoomDef>	roomtypes;
		public List<HotelGuestDef>	guestpools;
		public List<ThoughtScoreDef> thoughtscores;
		public List<PerformerDef>	eventperformers;
		public List<HotelGoalDef>	goaldefs;

		/// <summary>
		/// Each cache stays null until the first call to its lookup method, which creates it from
		/// the public list of the same kind.
		/// </summary>
		private DictionaryCacheForList<string, HotelRoomDef>		_roomcache;
		private DictionaryCacheForList<string, HotelGuestDef>		_guestcache;
		private Dictionary<PeepThought, float>						_scorecache;
		private DictionaryCacheForList<string, PerformerDef>		_eventperformers;
		private DictionaryCacheForList<string, HotelGoalDef>		_goalscache;

		/// <summary>
		/// Creates the room cache on first use, keyed by room template, and then looks the template
		/// up.
		/// </summary>
		public HotelRoomDef FindRoomDefByTemplate(string template)
		{
			_roomcache = _roomcache ?? new DictionaryCacheForList<string, HotelRoomDef>(roomtypes, HotelRoomDef.Matcher);

			return _roomcache.Get(template);
		}

		public HotelGuestDef FindGuestDefById(string id)
		{
			_guestcache = _guestcache ?? new DictionaryCacheForList<string, HotelGuestDef>(guestpools, HotelGuestDef.Matcher);
			
			return _guestcache.Get(id);
		}

		/// <summary>
		/// If called before thoughtscores is set, it logs a warning and returns 0 without building
		/// the cache, so a later call after loading still builds it. When two entries name equal
		/// thoughts, the later entry overwrites the earlier one in the cache.
		/// </summary>
		public float FindThoughtScore(PeepThought thought)
		{
			if(thoughtscores == null)
			{
				Logger.Warning("Prematurely queried peep thought scores");
				
				return 0;
			}

			if(_scorecache == null)
			{
				_scorecache = new Dictionary<PeepThought, float>(new PeepThoughtEqualityComparer());

				foreach(var def in thoughtscores)
				{
					_scorecache[def.thought] = def.points;
				}
			}

			return _scorecache.FindOrDefault(thought);
		}

		/// <summary>
		/// Follows the same lazy cache pattern as FindRoomDefByTemplate, keyed by performer id.
		/// </summary>
		public PerformerDef FindPerformerDefById(string id)
		{
			_eventperformers = _eventperformers ?? new DictionaryCacheForList<string, PerformerDef>(eventperformers, PerformerDef.Matcher);

			return _eventperformers.Get(id);
		}

		/// <summary>
		/// Follows the same lazy cache pattern, keyed by the goal's id through
		/// HotelGoalDef.Matcher.
		/// </summary>
		public HotelGoalDef FindHotelGoalDef(string id)
		{
			_goalscache = _goalscache ?? new DictionaryCacheForList<string, HotelGoalDef>(goaldefs, HotelGoalDef.Matcher);

			return _goalscache.Get(id);
		}
	}
}
