/*
 * Modifiers plugged into the smart-value configs: each Apply takes the running value and returns
 * it adjusted from game state about an entity or a grid position. Most add an offset drawn from a
 * heatmap reading, average worker or resident happiness, rent against market rate, profitability,
 * change in regulars, a missing utility, closet utilization, grime, failed trash pickup, low
 * customer counts or service overload. FloorHeightModifier instead maps the row index.
 * SatisfactionUtil builds localization keys from a SatisfactionReason and a sign, which the
 * modifiers supply through GetReason and IsPositive.
 */
using System;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Services;
using Game.Systems;
using Game.Session.Sim;
using Game.Session.Entities.Components;
using System.Collections.Generic;
using System.Text;
using Game.Util;
using UnityEngine;
using Game.Session.Entities.Data;

namespace Game.Systems.Values
{

	public static class SatisfactionUtil
	{
		/// <summary>
		/// Lower-cased enum names keyed by integer value, so Enum.GetName runs once per reason.
		/// </summary>
		private static Dictionary<int, string> _enumcache = new Dictionary<int, string>();
		/// <summary>
		/// Shared by both key builders; each one ends with ToStringAndReset so the next key starts
		/// from an empty builder.
		/// </summary>
		private static StringBuilder tmp_sb = new StringBuilder();

		private static string EnumToString( SatisfactionReason reason )
		{
			int key = (int)reason;
			string cached;
			if (_enumcache.TryGetValue(key, out cached))
				return cached;
			else
			{
				string result = System.Enum.GetName(typeof(SatisfactionReason), reason).ToLowerInvariant();
				_enumcache[key] = result;
				return result;
			}
		}

		private static string GetExplanationStringKey(SatisfactionReason reason, bool positive)
		{
			// Key shape is exp., then the lower-cased reason name, then .p or .n; e.g. ReasonGrime
			// with positive false gives exp.reasongrime.n.
			tmp_sb.Append("exp.");
			tmp_sb.Append(EnumToString(reason));
			tmp_sb.Append(positive?".p":".n");
			return tmp_sb.ToStringAndReset();
		}

		public static string GetExplanationStringKey(IMoveInExplanationProvider mod)
		{
			return GetExplanationStringKey(mod.GetReason(), mod.IsPositive());
		}

		public static string GetUIReasonKey(SatisfactionReason reason, bool positive)
		{
			// Same shape as the explanation key but with the ui. prefix.
			tmp_sb.Append("ui.");
			tmp_sb.Append(EnumToString(reason));
			tmp_sb.Append(positive ? ".p" : ".n");
			return tmp_sb.ToStringAndReset();
		}

		public static string GetUIReasonString(SatisfactionReason reason, bool positive)
		{
			return Loc.Get(GetUIReasonKey(reason, positive));
		}
	}

	public class HeatmapModifier : ISmartValueModifier, ILocationBasedModifier, IMoveInExplanationProvider, ISatisfactionModifier
	{
		/// <summary>
		/// With the default DISABLED, GetReason falls into its warning branch.
		/// </summary>
		public HeatmapType map = HeatmapType.DISABLED;
		public float value = 0;
		public float satthreshold;

		public float Apply( float baseValue, Entity e )
		{
			// The entity overload defers to the location overload, using the entity's grid
			// position and config.
			GridPos pos = e.components.placement.GetGridPosition();
			return Apply( baseValue, pos, e.config );
		}

		public float Apply( float baseValue, GridPos pos, EntityTemplate template )
		{
			Heatmap heatmap = Game.ctx.board.heatmaps.GetHeatmap( map );
			if ( heatmap == null ) {
				Logger.Error( "Missing heatmap: " + map );
				return baseValue;
			}
			float value = heatmap.GetMaxValueUnderEntity( pos, template, 0 );
			// Apply strength after retrieving the max value under the entity.
			float strength = value * this.value;
			// Don't apply value if it is under our satthreshold
			if (strength < satthreshold && strength > -satthreshold)
				return baseValue;
			// Example: a max of 0.4 under the entity with value 5 gives strength 2. A satthreshold
			// of 3 returns the base unchanged, and a satthreshold of 1 returns base + 2.
			return baseValue + strength;
		}

		public SatisfactionReason GetReason()
		{
			switch (map)
			{
				case HeatmapType.trafficHeatmap:
					return SatisfactionReason.ReasonTrafficMap;
				case HeatmapType.floorHeatmap:
					return SatisfactionReason.ReasonFloorMap;
				case HeatmapType.elevatorHeatmap:
					return SatisfactionReason.ReasonElevatorMap;
				case HeatmapType.noiseHeatmap:
					return SatisfactionReason.ReasonNoiseMap;
				case HeatmapType.smellHeatmap:
					return SatisfactionReason.ReasonSmellMap;
				case HeatmapType.aestheticsHeatmap:
					return SatisfactionReason.ReasonAestheticsMap;
				default:
					Logger.Warning("Missing reason for modifier " + map);
					return SatisfactionReason.ReasonNone;
			}
		}

		public bool IsPositive()
		{
			// Based on the configured value's sign, and zero counts as positive.
			return value >= 0;
		}
	}

	public class EmployeeHappinessModifier : ISmartValueModifier, ISatisfactionModifier
	{
		/// <summary>
		/// Scratch list shared by every instance; it is cleared before each use.
		/// </summary>
		static private List<float> _tmp = new List<float>(20);
		public bool onlyunhappy = false;
		public float multiplier = 1f;
		public float Apply( float baseValue, Entity e )
		{
			// Only warns; the happiness itself comes from data.workplace, which is null-checked
			// separately.
			if (e.components.workplace == null)
				Logger.Warning("Missing workplace component in " + e.GetUniqueName());
			float happiness = 0;
			if ( e.data.workplace != null && e.data.workplace.workers != null ) {
				_tmp.Clear();
				List<WorkerInstance> workers = e.data.workplace.workers;
				for ( int i = 0, size = workers.Count; i < size; ++i ) {
					WorkerInstance winstance = workers[ i ];
					Entity wentity = Game.ctx.entityman.Find( winstance.id );
					// Skips workers that are missing or uninitialized, that have no peep data, or
					// whose peep's workid does not point back at this entity.
					if ( wentity == null || !wentity.initialized || wentity.data.peep == null || wentity.data.peep.workid != e.id )
						continue;
					_tmp.Add( wentity.data.peep.happiness.current );
				}
				// When Average yields null, as the ?? allows, happiness falls back to 0.
				happiness = _tmp.Average() ?? 0f;
			}
			// With onlyunhappy set, an average at or above HappinessOk becomes 0, so only below-OK
			// averages shift the value. E.g. an average of 0.3 with multiplier 10 adds 3.
			if ( onlyunhappy && happiness >= PeepConstants.HappinessOk )
				happiness = 0;
			return baseValue + happiness * multiplier;
		}

		public SatisfactionReason GetReason()
		{
			return SatisfactionReason.ReasonWorkers;
		}
	}

	public class ResidentHappinessModifier : ISmartValueModifier, ISatisfactionModifier
	{
		static private List<float> _tmp = new List<float>(20);
		public bool onlyunhappy = false;
		public float multiplier = 1f;
		public float Apply( float baseValue, Entity e )
		{
			if (e.components.residence == null)
				Logger.Warning("Missing residence component in " + e.GetUniqueName());

			float happiness = 0;
			if ( e.data.residence != null && e.data.residence.residents != null && e.data.residence.residents.peeps != null ) {
				_tmp.Clear();
				List<ResidentData> residents = e.data.residence.residents.peeps;
				for ( int i = 0, size = residents.Count; i < size; ++i ) {
					int resid = residents[ i ].id;
					// An id of 0 marks a slot with no resident and is skipped.
					if ( resid == 0 )
						continue;
					Entity resentity = Game.ctx.entityman.Find( resid );
					// Only residents whose peep homeid still points at this entity count towards
					// the average.
					if ( resentity == null || !resentity.initialized || resentity.data.peep == null || resentity.data.peep.homeid != e.id )
						continue;
					_tmp.Add( resentity.data.peep.happiness.current );
				}
				happiness = _tmp.Average() ?? 0f;
			}
			if ( onlyunhappy && happiness >= PeepConstants.HappinessOk )
				happiness = 0;
			return baseValue + happiness * multiplier;
		}

		public SatisfactionReason GetReason()
		{
			return SatisfactionReason.ReasonResidents;
		}
	}

	public class RentDealModifier : ISmartValueModifier, ISatisfactionModifier
	{
		public float threshold = 0.1f; // +- 10% of fair market rent is considered neutral
		public float multiplier = 1f;
		public float Apply( float baseValue, Entity e )
		{
			Money contracted = e.components.unit.GetRentContractualActuallyPaid();
			Money rent = e.components.unit.GetRentFairMarketRate();
			// Ratio of contracted rent to fair rent minus 1, and 0 when the fair rate is 0. E.g.
			// paying 120 against 100 gives 0.2, which is at least the 0.1 threshold, so the value
			// drops by 0.2 × multiplier: overpaying lowers it and underpaying raises it.
			float percentage = rent != 0 ? (float)contracted / rent - 1 : 0;
			percentage = percentage.Clamp( -1f, 1f );
			float mod = Math.Abs( percentage ) < threshold ? 0 : percentage * -1f * multiplier;
			return baseValue + mod;
		}
		public SatisfactionReason GetReason()
		{
			return SatisfactionReason.ReasonRent;
		}
	}

	public class ProfitPercentModifier : ISmartValueModifier, ISatisfactionModifier
	{
		public float multiplier = 1f;
		public float minagedays = 2f;
		public float Apply( float baseValue, Entity e )
		{
			float age = e.data.unit.GetUnitAgeInDays();
			float finalModifier = 0;
			// Units younger than minagedays, 2 days by default, get no profitability modifier.
			if ( age >= minagedays ) {
				float percentage = e.components.service.CalculateProfitabilityFraction();
				finalModifier = percentage * multiplier;
			}
			return baseValue + finalModifier;
		}
		public SatisfactionReason GetReason()
		{
			return SatisfactionReason.ReasonProfitPercent;
		}
	}

	public class RegularsVelocityModifier : ISmartValueModifier, ISatisfactionModifier
	{
		public float multiplier = 1f;
		public float Apply( float baseValue, Entity e )
		{
			int now = 0, before = 0;
			// Without service config both counts stay 0, so delta is 0.
			if ( e.config.service != null ) {
				now = e.data.service.today.favoritedby;
				before = e.data.service.daybefore.favoritedby;
			}
			// Change in favoritedby between today and the day before; e.g. 7 against 4 adds 3 ×
			// multiplier.
			int delta = now - before;
			return baseValue + delta * multiplier;
		}
		public SatisfactionReason GetReason()
		{
			return SatisfactionReason.ReasonRegularsVel;
		}
	}

	public class UtilitiesModifier : ISmartValueModifier, ISatisfactionModifier, IMoveInExplanationProvider
	{
		public RangeType type;
		public float value = 0;
		public float Apply( float baseValue, Entity e )
		{
			bool buildmode = e.components.placement.NeedsToBeBuilt();
			// Don't penalize some entities building mode
			if ( buildmode )
				return baseValue;

			bool hasutil = e.components.unit.HasNeededUtility( type );
			if ( hasutil )
				return baseValue;
			// For a missing utility, a positive base is first clamped to 0 and then value is
			// added: base 5 with value -2 gives -2, and base -3 gives -5.
			return System.Math.Min( baseValue, 0 ) + value;
		}
		public SatisfactionReason GetReason()
		{
			switch ( type ) {
				case RangeType.UtilWater:
					return SatisfactionReason.ReasonUtilsWater;
				case RangeType.UtilGas:
					return SatisfactionReason.ReasonUtilsGas;
				case RangeType.UtilPower:
					return SatisfactionReason.ReasonUtilsPower;
				case RangeType.UtilPhone:
					return SatisfactionReason.ReasonUtilsPhone;
				case RangeType.UtilCable:
					return SatisfactionReason.ReasonUtilsCable;
				case RangeType.UtilHVAC:
					return SatisfactionReason.ReasonUtilsHVAC;
				default:
					Logger.Warning("Unexpected modifier type: " + type);
					return SatisfactionReason.ReasonNone;
			}
		}
		public bool IsPositive()
		{
			// Always reports the utility effect as negative.
			return false;
		}
	}

	public class ClosetBreakageModifier : ISmartValueModifier
	{
		public float atutilization;
		public float value = 0;
		public float Apply( float baseValue, Entity e )
		{
			// Applies only when the scenario has random events on and the entity is a meter
			// closet.
			if (!Game.ctx.scenario.randomevents)
				return baseValue;

			if ( e.config.closet == null || !e.config.closet.IsMeter() )
				return baseValue;
			RangeType type = e.config.closet.GetMeterUtility().type;
			float available = Game.ctx.sim.infra.stats.GetAvailable( type );
			float needed = Game.ctx.sim.infra.stats.GetNeeded( type );
			// Utilization is needed over available, and 0 when nothing is available. E.g. 90
			// needed of 100 gives 0.9, which triggers at atutilization 0.8.
			float cur = available == 0 ? 0 : needed / available;
			if ( cur >= atutilization )
				return baseValue + value;
			return baseValue;
		}
	}

	public class GrimeModifier : ISmartValueModifier, ISatisfactionModifier
	{
		public float multiplier = 0;
		public float threshold = 0;
		public float Apply( float baseValue, Entity e )
		{
			// The grime must be strictly above threshold, and the offset scales with the full
			// grime, not the excess: grime 5, threshold 2 and multiplier -0.5 add -2.5.
			if ( e.data.unit.grime > threshold )
				return baseValue + multiplier * e.data.unit.grime;
			return baseValue;
		}
		public SatisfactionReason GetReason()
		{
			return SatisfactionReason.ReasonGrime;
		}
	}

	public class TrashDeliveryModifier : ISmartValueModifier, ISatisfactionModifier
	{
		public TrashType type;
		public float value = 0;
		public float Apply( float baseValue, Entity e )
		{
			float mod = (e.components.unit.DidTrashResultFail( type )) ? value : 0;
			return baseValue + mod;
		}
		public SatisfactionReason GetReason()
		{
			switch ( type ) {
				case TrashType.Trash:
					return SatisfactionReason.ReasonTrashBin;
				case TrashType.Recycling:
					return SatisfactionReason.ReasonRecyclingBin;
				// Trash types other than recycling report the trash bin reason.
				default:
					return SatisfactionReason.ReasonTrashBin;
			}
		}
	}

	public class CustomerCountModifier : ISmartValueModifier, ISatisfactionModifier
	{
		public int required;
		public float value;
		public float Apply( float baseValue, Entity e )
		{	
			// The better of yesterday and today is used, so value is added only when both days
			// fall short of required.
			int customers = Math.Max(e.data.service.yesterday.customers, e.data.service.today.customers);
			if ( customers < required )
				return baseValue + value;
			return baseValue;
		}

		public SatisfactionReason GetReason()
		{
			return SatisfactionReason.ReasonCustomerCount;
		}
	}

	public class ServiceOverloadedModifier : ISmartValueModifier, ISatisfactionModifier
	{
		public float value;
		public float Apply( float baseValue, Entity e )
		{
			// Overload is judged against the single support task this service provides.
			var servicerole = Game.ctx.sim.support.FindSingleSupportTaskProvidedByService( e.config );
			bool overloaded = ServiceComponent.IsServiceOverloaded( e, servicerole );
			if ( overloaded )
				return baseValue + value;
			return baseValue;
		}

		public SatisfactionReason GetReason()
		{
			return SatisfactionReason.ReasonServiceOverloaded;
		}
	}

	public class FloorHeightModifier : MideTra.Math.FloatMapper, ILocationBasedModifier
	{

		public float Apply(float baseValue, GridPos pos, EntityTemplate template)
		{

			// Adds the inherited FloatMapper's output for the row index, and an empty mapper
			// leaves the value unchanged.
			return IsEmpty ? baseValue : baseValue + Eval(pos.y);
		}
	}
}
