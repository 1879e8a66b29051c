/*
 * Holds the serializable economy save state: active loans, the city economy controller and
 * per-category rent multipliers, grouped by EconomyState.
 */
using System.Collections.Generic;
using Game.Services.Settings;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Session.Sim;
using Game.Util;
using MideTra.Math;
using UnityEngine;

namespace Game.Session.Sim
{
	[System.Serializable]
	public class ActiveLoan
	{
		public string id;
		public int daysleft;
		public int paymentamt;

		public ActiveLoan() {}

		/// <summary>
		/// Days and payment are evaluated once here, so later changes to the definition do not
		/// affect a loan already taken.
		/// </summary>
		public ActiveLoan(LoanDefinition def)
		{
			id = def.id;
			daysleft = (int)def.days.Evaluate();
			paymentamt = (int)def.paymentamt.Evaluate();
		}
		
		/// <summary>
		/// For example, 10 days left at a payment of -50 gives -500 owed.
		/// </summary>
		public Money TotalAmountOwed()
		{
			return daysleft*paymentamt;
		}

		/// <summary>
		/// True only when the owed total is negative, which is how payments are stored, and the
		/// player can spend it.
		/// </summary>
		public bool CanBeFullyRepaid()
		{
			var owed = TotalAmountOwed();
			return (owed < 0) && Game.ctx.sim.player.CanSpend(owed);
		}
	}
	
	[System.Serializable]
	public class CityEconomy
	{
		// int hours - calendar time
		public int nextcheckts = 0;
		public PController econstate = new PController(-1,1,1,1);
	}
	
	[System.Serializable]
	public class RentMultipliers
	{
		/// <summary>
		/// Lock length in calendar hours; Lock converts it to sim seconds.
		/// </summary>
		public const int UNLOCK_HOURS = 48;

		// In sim seconds (serialized)
		public float unlockTime = 0;

		public List<float> multipliers = new List<float>();

		public RentMultipliers()
		{
			multipliers.Add(1f, (int)Type.TOTAL);
		}
		
		public bool Locked
		{
			get { return (Game.ctx.clock.elapsedSimSeconds < unlockTime); }
		}
		
		public void Lock()
		{
			unlockTime = (Game.ctx.clock.elapsedSimSeconds + (RentMultipliers.UNLOCK_HOURS * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR));
		}
		
		/// <summary>
		/// Reads by enum index, with 1 given as the fill value for entries not yet stored.
		/// </summary>
		public float Get(Type type)
		{
			var index = (int)type;
			return multipliers.GetWithAutofill(index, 1f);
		}
		
		public void Set(Type type, float value)
		{
			var index = (int)type;
			multipliers.SetWithAutofill(index, value, 1.0f);
		}
		
		/// <summary>
		/// Copies every index from None through TOTAL inclusive, along with the lock time.
		/// </summary>
		public void CopyTo(RentMultipliers destination)
		{
			destination.unlockTime = unlockTime;
			for (Type i=Type.None; i<=Type.TOTAL; i++)
			{
				destination.Set(i, Get(i));
			}
		}
		
		/// <summary>
		/// Office config wins over residence, and residence over service. Services other than
		/// restaurant or retail map to None.
		/// </summary>
		public static Type FindTypeForEntity(Entity e)
		{
			if (e.config.office != null)
			{
				return Type.Offices;
			}
			if (e.config.residence != null)
			{
				return Type.Apartments;
			}
			if (e.config.service != null)
			{
				if (e.config.service.servicetype == ScoringType.Restaurant)
				{
					return Type.Restaurants;
				}
				if (e.config.service.servicetype == ScoringType.Retail)
				{
					return Type.Retail;
				}
			}
			return Type.None;
		}		
		
		public enum Type
		{
			None       = 0,
			Offices    = 1,
			Apartments = 2,
			Restaurants= 3,
			Retail     = 4,
			TOTAL      = 5
		}
		
		/// <summary>
		/// Bounds declared for multiplier values: 0 to 2.
		/// </summary>
		public static readonly FloatRange RANGE = new FloatRange()
		{
			from = 0.00f,
			to   = 2.00f
		};
	}
	
	[System.Serializable]
	public class EconomyState
	{
		public List<ActiveLoan> loans = new List<ActiveLoan>();
		public CityEconomy econ = new CityEconomy();
		public RentMultipliers multipliers = new RentMultipliers();
	}
}
