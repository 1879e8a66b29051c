/*
 * Defines named daily schedules made of time blocks and oneshots. Blocks map a span of the day to
 * task names, and oneshots name tasks for a set time with a probability. All time tests go through
 * MathUtil.InsideDailyInterval. ScheduleSettings also holds per-task default tags and named action
 * scripts, and finds schedules, defaults and scripts by name through caches created on first use.
 */
using Game.Session.Board;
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
using Game.AI;

namespace Game.Services.Settings
{
	[DebuggerDisplay("ScheduleBlock: {ToString()}")]
	public struct ScheduleBlock
	{
		public float from, to;
		public List<string> tasks;

		/// <summary>
		/// Builds the text shown by DebuggerDisplay, which needs tasks to be non-null.
		/// </summary>
		override public string ToString()
		{
			return "[from "+from+" to "+to+" => "+string.Join(", ", tasks.ToArray())+"]";
		}
	}

	[DebuggerDisplay("ScheduleOneshot: {ToString()}")]
	public struct ScheduleOneshot
	{
		public float at, prob;
		public List<string> tasks;

		/// <summary>
		/// Works like ScheduleBlock.ToString, but shows the oneshot's time and probability.
		/// </summary>
		override public string ToString()
		{
			return "[@ "+at+" p="+prob+" => "+string.Join(", ", tasks.ToArray())+"]";
		}
	}

	public class ScheduleDefinition
	{
		public string				name;
		public List<ScheduleBlock>	blocks;
		public List<ScheduleOneshot> oneshots;
		public List<ScheduleOneshot> lifetime;

		/// <summary>
		/// Returns the first block, in list order, whose daily interval holds the time, or null
		/// when none does; the nullable return lets a struct report no match.
		/// </summary>
		public ScheduleBlock? FindBlock(float time)
		{
			for(int i = 0, count = blocks.Count; i < count; i++)
			{
				ScheduleBlock csb = blocks[i];

				if(MathUtil.InsideDailyInterval(time, csb.from, csb.to))
				{
					return csb;
				}
			}

			return null;
		}
		
		/// <summary>
		/// Appends matching oneshots to the caller's list without clearing it. It returns whether
		/// the list is non-empty afterwards, which also counts entries that were there before the
		/// call.
		/// </summary>
		public bool FindAllOneshots(float from, float to, List<ScheduleOneshot> results)
		{
			for(int i = 0, count = oneshots.Count; i < count; i++)
			{
				float at = oneshots[i].at;

				if(MathUtil.InsideDailyInterval(at, from, to))
				{
					results.Add(oneshots[i]);
				}
			}

			return results.Count > 0;
		}

		/// <summary>
		/// Matches schedules by name for the schedule cache.
		/// </summary>
		public static bool Matcher(string key, ScheduleDefinition def)
		{
			return key == def.name;
		}
	}

	public class TaskDefault
	{
		public string task;
		public TagList tags;

		public static bool Matcher(string key, TaskDefault def)
		{
			return key == def.task;
		}
	}

	public class ScriptDefinition
	{
		public string name;
		public List<GameAction> actions;

		public static bool Matcher(string key, ScriptDefinition def)
		{
			return key == def.name;
		}
	}

	public class ScheduleSettings
	{
		public List<string> alltasknames;
		public List<ScheduleDefinition> definitions;
		public List<TaskDefault> taskdefaults;
		public List<ScriptDefinition> scripts;

		private DictionaryCacheForList<string, ScheduleDefinition> _schedules;
		private DictionaryCacheForList<string, TaskDefault> _defaults;
		private DictionaryCacheForList<string, ScriptDefinition> _scripts;

		/// <summary>
		/// Each Find method logs an error and returns null while its list is unset, and creates its
		/// cache only after that check, so an early call does not build a cache from a missing
		/// list.
		/// </summary>
		public ScheduleDefinition FindSchedule(string name)
		{
			if (definitions == null)
			{
				Logger.Error("Prematurely queried schedule definitions: " + name);

				return null;
			}

			_schedules = _schedules ?? new DictionaryCacheForList<string, ScheduleDefinition>(definitions, ScheduleDefinition.Matcher);

			return _schedules.Get(name);
		}

		public TaskDefault FindTaskDefaults(string name)
		{
			if (taskdefaults == null)
			{
				Logger.Error("Prematurely queried task definitions: " + name);

				return null;
			}

			_defaults = _defaults ?? new DictionaryCacheForList<string, TaskDefault>(taskdefaults, TaskDefault.Matcher);

			return _defaults.Get(name);
		}

		public ScriptDefinition FindScriptDefinition(string name)
		{
			if (scripts == null)
			{
				Logger.Error("Prematurely queried script definitions: " + name);

				return null;
			}

			_scripts = _scripts ?? new DictionaryCacheForList<string, ScriptDefinition>(scripts, ScriptDefinition.Matcher);

			return _scripts.Get(name);
		}
	}
}
