using System.Collections.Generic;
using System.Linq;
using Game.Entities.Config;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Util;
using UnityEngine;

namespace Game.Session.Sim
{
    public class TowerScore
    {
        public Dictionary<string, float> scores = new Dictionary<string, float>();

        public float GetScore(string name)
        {
            return scores.FindOrDefault(name, 0);
        }
    }

	public class LoadingDockAllocation
	{
		public int totalBays;
		public int totalClaimed;
		public int totalFailed;

		public HashSet<int> consumerFloors = new HashSet<int>();

		public bool areBaysAvailable { get { return totalClaimed < totalBays; } }

		public void Reset()
		{
			totalBays = totalClaimed = totalFailed = 0;
			consumerFloors.Clear();
		}
	}
	

	/// <summary>Tracks docks availability and updates dock entities.</summary>
	public class DockTracker
	{
		private bool _dirty;
		private Dictionary<DockConfig.Type, LoadingDockAllocation> _docks;

		private List<Entity> tmp_dockproviders = new List<Entity>(16);      // Array size max docks
		private List<Entity> tmp_dockconsumers = new List<Entity>(128);     // Reasonable building size max docks

		public DockTracker() {}


		public void Initialize()
		{
			_docks = new Dictionary<DockConfig.Type, LoadingDockAllocation>(new DockTypeEqualityComparer());
            var dockTypes = System.Enum.GetValues(typeof(DockConfig.Type)) as DockConfig.Type[];

			foreach (DockConfig.Type type in dockTypes)
			{
				_docks.Add(type, new LoadingDockAllocation());
			}
			_dirty = true;
		}


		public void Release()
		{
			_dirty = false;
			foreach (LoadingDockAllocation loading in _docks.Values)
			{
				loading.Reset();
			}
			_docks.Clear();
		}


		public void MarkDirty()
		{
			_dirty = true;
		}


		public void Update()
		{
			if (_dirty)
			{
				_dirty = false;
				foreach (DockConfig.Type type in _docks.Keys)
				{
					RefreshLoadingDocks(type);
				}
			}
		}


		// ---------------------------------------------------------------------
		// Query
		// ---------------------------------------------------------------------


		public bool AreBaysAvailable(DockConfig.Type type)
		{
			LoadingDockAllocation loading = _docks.FindOrNull(type);
			return loading != null && loading.areBaysAvailable;
		}
		
		
		public bool IsConsumerPresent(DockConfig.Type type, int floor)
		{
			LoadingDockAllocation loading = _docks.FindOrNull(type);
			return loading != null && loading.consumerFloors.Contains(floor);
		}
		

		// ---------------------------------------------------------------------
		// Sorting logic
		// ---------------------------------------------------------------------


		private void RefreshLoadingDocks(DockConfig.Type type)
		{
			// Ideally, we'd iterate on each building for each floor, but if we're going to iterate on every round
			//  anyway... might as well do it all at once? Or at least hope the magic numbers line up optimally.
			var entities = Game.ctx.entityman.GetCachedDockEntitiesUnsafe();
			tmp_dockproviders.AddRange(entities.Where(e => e.config.dock.type == type).Where(DockConfig.IsProvider));
			tmp_dockconsumers.AddRange(entities.Where(e => e.config.dock.type == type).Where(DockConfig.IsConsumer));
			
			// Docks sort by floor in x order, and the docks list has its highest x value last...
			//  so, we gotta reverse the list for the docks.
			tmp_dockproviders.ReverseInPlace();
			
			// Resolve!
			RefreshLoadingDocksHelper(type, tmp_dockproviders, tmp_dockconsumers);
			
			// Clear our list each loop
			tmp_dockconsumers.Clear();
			tmp_dockproviders.Clear();
		}
		
		private void RefreshLoadingDocksHelper(DockConfig.Type type, List<Entity> providers, List<Entity> consumers)
		{
			LoadingDockAllocation loading = _docks.FindOrNull(type);
			if (loading == null)
			{
				return;
			}
			loading.Reset();

			while (providers.Count > 0)
			{
				Entity provider = providers.RemoveLast();
				int bays = provider.config.dock.amount;
				int claimed = 0;
					
				loading.totalBays += bays;
				
				while (consumers.Count > 0 && claimed < bays)
				{
					Entity consumer = consumers.RemoveLast();
					loading.totalClaimed++;
					claimed++;
					consumer.components.dock.OnConsumerUpdate(true);
					loading.consumerFloors.Add(consumer.data.placement.gridpos.y);
				}
				
				// Only update once after dock assigns all consumers
				provider.components.dock.OnProviderUpdate(claimed);
			}
			
			// Handle remaining consumers in the queue who don't have a dock provider
			while (consumers.Count > 0)
			{
				Entity consumer = consumers.RemoveLast();
				loading.totalFailed++;
				consumer.components.dock.OnConsumerUpdate(false);
				loading.consumerFloors.Add(consumer.data.placement.gridpos.y);
			}
		}
	}
}
