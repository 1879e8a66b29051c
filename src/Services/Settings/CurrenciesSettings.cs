/*
 * Describes golden-age options, grouped into categorized lists, with cost and length modifiers for
 * the buzz currency. Options sort against live game state: active ages come first, then options
 * whose requirements pass and that can be paid for, then the rest. Within each group, options are
 * ordered by cost multiplier and then by category. Lookups scan every list in order and return the
 * first option, or the first list, that holds a given id.
 */
using System;
using System.Collections.Generic;
using Game.Services.Platform;
using Game.Session.Sim;
using Game.Systems.Requirements;
using Game.Systems.Values;
using Game.Util;

namespace Game.Services.Settings
{
	public class GoldenAgeOptionList
	{
		public string locname;
		public string imagename;
		public int category;
		public GameStateRequirements visreqs = new GameStateRequirements();
		public List<GoldenAgeOption> list;
	}

	public class GoldenAgeOption : IComparable<GoldenAgeOption>
	{
		public string id;
		public string locname;
		public string locdesc;
		public GameStateRequirements reqs;
		public GameStateRequirements visreqs;
		public GameStateModifierConfig costmultiplier;
		public string overlayname;
		public int category;                            // 0 = use parent options list category
		public string imagename;

		/// <summary>
		/// Reads the current golden-age state on each call, so the same options can sort
		/// differently after a state change. Example: if inactive A can pay and inactive B has
		/// failing reqs, the result is -1 and A is placed before B. Two active options fall through
		/// to CompareHelper.
		/// </summary>
		public int CompareTo(GoldenAgeOption other)       // sort option
		{
			bool thisActive = Game.ctx.sim.goldenage.IsAgeActive(this.id);
			bool otherActive = Game.ctx.sim.goldenage.IsAgeActive(other.id);

			if (thisActive)
			{
				return otherActive ? CompareHelper(this, other) : -1;
			}

			if (otherActive)
			{
				return 1;
			}

			// A null reqs counts as satisfied.
			bool thisValid = (!thisActive) && ((this.reqs == null) || this.reqs.AllSatisfied()) && Game.ctx.sim.goldenage.CanPay(this);
			bool otherValid = (!otherActive) && ((other.reqs == null) || other.reqs.AllSatisfied()) && Game.ctx.sim.goldenage.CanPay(other);

			if (thisValid && otherValid)
			{
				return CompareHelper(this, other);
			}
			
			if (thisValid && (!otherValid))
			{
				return -1;
			}
			else if (otherValid && (!thisValid))
			{
				return 1;
			}
			else
			{
				return CompareHelper(this, other);
			}
		}

		/// <summary>
		/// Orders by cost multiplier ascending, then by category ascending; for multipliers 1.5 and
		/// 2.0 the result is -1 before categories are looked at.
		/// </summary>
		static private int CompareHelper(GoldenAgeOption a, GoldenAgeOption b)
		{
			int sortResult = Math.Sign(a.costmultiplier.value - b.costmultiplier.value);

			if (sortResult != 0)
			{
				return sortResult;
			}

			return Math.Sign(a.category - b.category);
		}
	}

	public class GoldenAgeSettings
	{
		public GameStateModifierConfig firstcost;
		public GameStateModifierConfig costmultiplier;
		public GameStateModifierConfig lengthindays;

		public List<GoldenAgeOptionList> options;

		/// <summary>
		/// Returns the first match across all lists, in order, or null when no list holds the id.
		/// </summary>
		public GoldenAgeOption FindOptionById(string optid)
		{
			for(int i = 0, count = options.Count; i < count; ++i)
			{
				GoldenAgeOptionList list = options[i];

				for(int j = 0, jcount = list.list.Count; j < jcount; ++j)
				{
					if(list.list[j].id == optid)
					{
						return list.list[j];
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Uses the same scan as FindOptionById but returns the list that contains the option.
		/// </summary>
		public GoldenAgeOptionList FindOptionListByOptionId(string optid)
		{
			for(int i = 0, count = options.Count; i < count; ++i)
			{
				GoldenAgeOptionList list = options[i];

				for(int j = 0, jcount = list.list.Count; j < jcount; ++j)
				{
					if(list.list[j].id == optid)
					{
						return list;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Passes a step of 5 for costs under 500 and a step of 10 for the rest to MathUtil.SnapTo.
		/// </summary>
		public int RoundCost(float cost)
		{
			int rounding = cost < 500 ? 5 : 10;
			return (int)MathUtil.SnapTo(cost, rounding);
		}
	}

	public class CurrenciesSettings
	{
		public GoldenAgeSettings buzz;
	}
}
