/*
 * Tracks which consultant upgrades have been bought, prices them in Favors tokens and opens or
 * closes the consultant popup. Prices form one chain across all consultants: the first purchase
 * starts from a configured base, and each later price grows from the last price paid, then is
 * scaled by the upgrade's own multiplier. PayAndActivateUpgrade checks requirements and
 * affordability, runs the upgrade's board action, then charges, records and notifies. Only
 * ConsultantManagerData is saved; settings and the manager reference are set in Initialize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Services;
using Game.Services.Settings;
using Game.Session.Entities;
using Game.Systems.Events;
using Game.Session.Sim;
using Game.UI.Popups;
using Game.Util;
using MideTra.Math;
using MideTra.Util;

namespace Game.Session.Sim
{
	/// <summary>
	/// A lastcost of 0 or less means nothing has been bought yet. activeupgrades is keyed by
	/// upgrade id, and an absent or false entry means inactive.
	/// </summary>
	public class ConsultantManagerData
	{
		public int lastcost;
		public Dictionary<string, bool> activeupgrades = new Dictionary<string, bool>();
	}
	
	public class ConsultantManager : SubManager<SimManager>, ISaveLoadProvider
	{
		// in-gamestate save data
		private ConsultantManagerData _data = new ConsultantManagerData();

		// per session data
		private SimManager _manager;
		private FavorsSettings _favors;

		public Listeners onUpgradesChanged;

		public ConsultantManager() {}

		public void Initialize(SimManager manager)
		{
			_manager = manager;
			_favors = Game.serv.globals.settings.economy.favors;
			onUpgradesChanged = new Listeners();
		}

		public void Release()
		{
			onUpgradesChanged.Clear();
			_favors = null;
			_manager = null;
		}
		
		/// <summary>
		/// Skipped when a consultant popup is already on top, so repeated requests do not stack
		/// copies.
		/// </summary>
		public void ShowPopup()
		{
			if (Game.serv.dialogs.TopPopupUnsafe is ConsultantPopup)
			{
				return;
			}
			Game.serv.dialogs.AddPopup(new ConsultantPopup());
		}

		public void HidePopup()
		{
			if (Game.serv.dialogs.TopPopupUnsafe is ConsultantPopup)
			{
				Game.serv.dialogs.RemoveTopPopup();
			}		
		}

		/// <summary>
		/// The entity overloads ignore their argument and behave like the plain versions.
		/// </summary>
		public void ShowPopup(Entity e)
		{
			ShowPopup();
		}

		public void HidePopup(Entity e)
		{
			HidePopup();
		}

		public IRandom GetRng()
		{
			return Game.ctx.sim.player.GetRng("consultants");
		}

		/// <summary>
		/// Considers only upgrades that are visible and not yet active, and returns 0 when there
		/// are none.
		/// </summary>
		public int GetCheapestAvailableUpgradeCost()
		{
			int cheapest = int.MaxValue;
			var consultants = Game.serv.globals.settings.economy.consultants;
			foreach (var consultant in consultants)
			{
				foreach (var up in consultant.upgrades)
				{
					if (!IsUpgradeActive(up) && IsUpgradeVisible(up))
					{
						cheapest = Math.Min(cheapest, GetUpgradeCost(up));
					}
				}
			}
			
			return (cheapest != int.MaxValue ? cheapest : 0);
		}
		
		/// <summary>
		/// With no purchase yet, firstcost 10 and an upgrade multiplier of 1.5 give 15 before
		/// RoundCost. After paying 15 with a costmultiplier of 2, the next base is 30.
		/// </summary>
		public int GetUpgradeCost(ConsultantUpgradeDefinition def)
		{
			var initial = (_data.lastcost <= 0 ? _favors.firstcost.Evaluate() : _data.lastcost*_favors.costmultiplier.Evaluate());
			var perUpgrade = def.costmultiplier.Evaluate();
			var cost = initial*perUpgrade;
			return _favors.RoundCost(cost);
		}

		public ConsultantUpgradeDefinition FindUpgradeById(string id)
		{
			var consultants = Game.serv.globals.settings.economy.consultants;
			for (int i = 0; i < consultants.Count; i++)
			{
				var upgrades = consultants[i].upgrades;
				for (int j = 0; j < upgrades.Count; j++)
				{
					var up = upgrades[j];
					if (up.id == id)
					{
						return up;
					}
				}
			}

			return null;
		}

		public bool IsUpgradeActive(ConsultantUpgradeDefinition updef)
		{
			return IsUpgradeActive(updef.id);
		}
		
		public bool IsUpgradeActive(string id)
		{
			var active = false;
			return (_data.activeupgrades.TryGetValue(id, out active) && active == true);
		}

		public bool IsUpgradeVisible(ConsultantUpgradeDefinition updef)
		{
			return updef.visreqs.AllSatisfied();
		}

		/// <summary>
		/// Spending is expressed as a negative token delta, matching the IncrementTokens(-cost)
		/// charge in PayAndActivateUpgrade.
		/// </summary>
		public bool CanUpgradeBeActivated(ConsultantUpgradeDefinition updef)
		{
			var cangive = updef.reqs.AllSatisfied();
			if (!cangive)
			{
				return false;
			}
			
			var cost = GetUpgradeCost(updef);
			if (!_manager.player.CanSpendTokens(TokenType.Favors, -cost))
			{
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// The action runs before any charge, so a failed action costs nothing. The cost is
		/// recomputed before lastcost changes, so it equals the price that was checked.
		/// </summary>
		public bool PayAndActivateUpgrade(ConsultantUpgradeDefinition updef)
		{
			if (!CanUpgradeBeActivated(updef))
			{
				return false;
			}
			
			bool actionSuccessful = ((updef.action == null) || ProcessUpgradeAction(updef.action));
			if (!actionSuccessful)
			{
				return false;
			}

			var cost = GetUpgradeCost(updef);
			_manager.player.IncrementTokens(TokenType.Favors, -cost);
			_data.activeupgrades[updef.id] = true;
			_data.lastcost = cost;
			onUpgradesChanged.Invoke();
			Game.serv.achievements.OnAfterConsulantUpgrade(updef.id);
			Game.serv.audio.PlayUISFX(global::Assets.Code.Music.UIEffectType.ConsultantUpgradeGained);
			return true;
		}

		/// <summary>
		/// Mouseover keys with a handler are formatted with the current and upgraded lot caps. Any
		/// other key logs a warning and falls back to the plain description.
		/// </summary>
		public string GetUpgradeInfo(ConsultantUpgradeDefinition def)
		{
			if (def.mouseover == null)
			{
				return Loc.Get(def.locdesc);
			}
			switch(def.mouseover)
			{
				case "cons.b.1.specialmouseover":
					var oldheight = Loc.Height(Game.ctx.board.space.lotHeightCapCurrent);
					var newheight = Loc.Height(Game.ctx.board.space.lotHeightCapUpgraded);
					return Loc.Get(def.mouseover, "oldcap", oldheight, "newcap", newheight);
				case "cons.b.4.specialmouseover":
					var oldarea = Loc.Area(Game.ctx.board.space.lotFloorSpaceCapCurrent);
					var newarea = Loc.Area(Game.ctx.board.space.lotFloorSpaceCapUpgraded);
					return Loc.Get(def.mouseover, "oldcap", oldarea, "newcap", newarea);
				default:
					Logger.Warning("Missing handler code for consultant mouseover string: " + def.mouseover);
					return Loc.Get(def.locdesc);
			}
		}

		/// <summary>
		/// Unknown actions return false, which aborts the purchase in PayAndActivateUpgrade before
		/// any tokens are taken.
		/// </summary>
		private bool ProcessUpgradeAction(String action)
		{
			switch (action)
			{
				case "civic-unlock-height-cap":
					return Game.ctx.board.space.UpgradeHeightCap();
				case "civic-unlock-floor-space":
					return Game.ctx.board.space.UpgradeFloorSpaceCap();
				default:
					Logger.Warning("Unknown consultant upgrade action: " + action);
					return false;
			}
		}

		public Hashtable Save()
		{
			var data = new Hashtable();
            
			data["data"] = Game.serv.serializer.Serialize(_data, false);

			return data;
		}

		/// <summary>
		/// If the key is absent, the current data is kept.
		/// </summary>
		public void Load(Hashtable data)
		{
			if (data.ContainsKey("data"))
			{
				SaveLoadUtils.DeserializeSingleKey<ConsultantManagerData>(data, "data", delegate(ConsultantManagerData result)
				{
					_data = result;
				});
			}
		}
	}
}
