using System.Collections.Generic;
using UnityEngine;
using Game.Systems;
using Game.Systems.Events;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using static Logger;

using Game.Services;

namespace Game.Session.Quests {
	// Counts the amount of units having one tag
	// Will monitor the creations and removals of units (by tags)
	public class GoalCountUnits : BaseGoal {

		// tags of the entities involved in the goal
		public TagList tags;
		
		public GoalCountUnits() { }

		public override void OnAdded() {
			Game.ctx.events.AddListener(GameEventType.EntityAfterCreatedByPlayer, OnEntityAdded);
			Game.ctx.events.AddListener(GameEventType.EntityConstructionFinish, OnEntityAdded);
			Game.ctx.events.AddListener(GameEventType.EntityAfterDestroyedByPlayer, OnEntityRemoved);
			Game.ctx.clock.onDayChange.Add(OnDayChanged);
			RecountUnits(true);
		}
		
		public override void OnRemoved() {
			Game.ctx.clock.onDayChange.Remove(OnDayChanged);
			Game.ctx.events.RemoveListener(GameEventType.EntityAfterDestroyedByPlayer, OnEntityRemoved);
			Game.ctx.events.RemoveListener(GameEventType.EntityAfterCreatedByPlayer, OnEntityAdded);
			Game.ctx.events.RemoveListener(GameEventType.EntityConstructionFinish, OnEntityAdded);
		}

		// event handlers ..................

		private void OnEntityAdded(GameEvent gev) {
			var ent = Game.ctx.entityman.Find(gev.eid);
			if (ent != null) {
				ProcessChange(ent.config);
			}
		}

		private void OnDayChanged() {
			RecountUnits(false); // mainly for temporary entities, non-persistent
		}

		private void OnEntityRemoved(GameEvent gev) {
			if (gev.context == null) {
				return;
			}
			var temp = Game.ctx.entityman.FindTemplate(gev.context);
			if (temp != null) {
				ProcessChange(temp);
			}
		}

		// core ............................

		private void ProcessChange(EntityTemplate config) {
			if (config.unit != null) {
				var configTags = config.unit.tags;
				if (configTags != null && tags.ContainsAtLeastOneOf(configTags)) {
					RecountUnits(false);
				}
			}
		}

		private static HashSet<Entity> s_ents = new HashSet<Entity>();

		private void RecountUnits(bool startup) {
			s_ents.Clear();
			foreach (var strTag in tags) {
				var data = Game.ctx.entityman.GetCachedUnitsByTagUnsafe(strTag);
				if (data != null) {
					foreach (var ent in data) {
						// Exclude disabled entities
						// Otherwise the count may be off because of the way we remove things
						// Entities that need to be built need to be excluded as well
						// Otherwise, a goal counting shops with build menu may confuse people:
						// there could be a single placed shop counting as 3 (the two extra ghosts)
						if (ent.enabled
						&& ent.components.placement != null
						&& !ent.components.placement.NeedsToBeBuilt()) {
							s_ents.Add(ent);
						}
					}
				}
			}
			int count = s_ents.Count;
			s_ents.Clear();
			RegisterProgress(count, startup);
		}

	}

}
