/*
 * Tracks which peeps hold which anchor spots of a unit's active layout, and, in
 * ResidenceComponent, runs a residence's move-in, move-out, resident spawning and layout choice.
 * Claims sit in a fixed eight-slot array indexed like the layout's anchor list; each slot holds a
 * peep id and an expiry in elapsed sim seconds. The public TryClaimAnchor walks the list from a
 * random start and takes the first fitting anchor that is free, expired or already the peep's.
 * FindClaimedAnchorOrNull maps a live claim back to its anchor, and UnclaimAnchor clears the
 * peep's slots.
 */
using System.Collections.Generic;

using Game.Components;
using Game.Services.Settings;
using Game.Session.Assets;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Session.Sim;

using MideTra.Math;

namespace Game.Session.Entities.Components
{
	public class ReservationsComponent : BaseComponent
	{
		public const int MAX_RESERVATIONS = 8;
		#region convenience

		public ReservationsConfig	config			{ get { return _baseConfig as ReservationsConfig; } }

		#endregion
		#region Anchors
		
		// uses a fixed-size array to avoid collection allocations
		public struct AnchorReservation
		{
			public int peepid;
			public float expiration;
			
			public static AnchorReservation Make(int peepid, float expiration)
			{
				var r = new AnchorReservation();
				r.peepid = peepid;
				r.expiration = expiration;
				return r;
			}
			
			/// <summary>
			/// TryClaimAnchor treats a slot whose peepid equals this one (0) as free, and its zero
			/// expiration means any lookup at now &gt;= 0 sees it as expired.
			/// </summary>
			public static AnchorReservation EMPTY = Make(0, 0f);
		}
		// 8 = max res.anchors
		private AnchorReservation[] _reservations = new AnchorReservation[8];

		/// <summary>
		/// A slot is blocked only while another peep holds it and now &lt; expiration. An expired
		/// foreign claim is wiped first, and a peep's own claim is simply renewed with a fresh
		/// expiry.
		/// </summary>
		private bool TryClaimAnchor(int anchoridx, int peepid, float hours, float now)
		{
			AnchorReservation res = _reservations[anchoridx];
			bool claimed = (res.peepid != AnchorReservation.EMPTY.peepid && res.peepid != peepid);
			if (claimed)
			{
				bool expired = now >= res.expiration;
				if (expired)
				{
					_reservations[anchoridx] = AnchorReservation.EMPTY;
					claimed = false;
				}
			}

			// claim it!
			if (claimed)
			{
				return false;
			}
			
			// For example, hours 2 at now 100 gives an expiry of 100 + 2 ×
			// SIM_SECONDS_PER_CALENDAR_HOUR.
			float expiration = now + hours * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR;
			_reservations[anchoridx] = AnchorReservation.Make(peepid, expiration);
			return true;
		}
		
		/// <summary>
		/// Returns the first slot the peep holds with time left. Expired slots are skipped here but
		/// not cleared.
		/// </summary>
		private int FindAnchorIndexIfClaimedAndNotExpired(int peepid, float now)
		{
			for (int i = 0, count = _reservations.Length; i < count; ++i)
			{
				if (_reservations[i].peepid == peepid && now < _reservations[i].expiration)
				{
					return i;
				}
			}
			return -1;
		}

		public AnchorReservedDef? FindClaimedAnchorOrNull(Entity peep)
		{
			var now = Game.ctx.clock.elapsedSimSeconds;
			int idx = FindAnchorIndexIfClaimedAndNotExpired(peep.id, now);
			if (idx < 0)
			{
				return null;
			}

			var anchors = FindAnchorListOrNull();
			if (anchors == null)
			{
				return null;
			}

			// This can be null even with a live claim when the active layout's list is now shorter
			// than the claimed index.
			return idx < anchors.Count ?  anchors[idx] : (AnchorReservedDef?) null;			
		}

		private List<AnchorReservedDef> FindAnchorListOrNull()
		{
			LayoutDefinition layout = LayoutUtils.FindUnitActiveLayout(this._entity);
			if (layout == null)
			{
				return null;
			}

			// Resident anchors win. Patron anchors are used only when the resident list is null;
			// an empty resident list yields null below, not patron anchors.
			List<AnchorReservedDef> anchors = layout.residentanchors ?? layout.patronanchors;
			if (anchors == null)
			{
				return null;
			}

			if (anchors.Count == 0)
			{
				return null;
			}

			// Longer lists would index past the eight-slot array, so such layouts get no
			// reservations at all.
			if (anchors.Count > MAX_RESERVATIONS)
			{
				return null;
			}

			return anchors;
		}

		public bool TryClaimAnchor(Entity peep, float hours, bool sleep)
		{
			List<AnchorReservedDef> anchors = FindAnchorListOrNull();
			if (anchors == null)
			{
				return false;
			}

			float now = Game.ctx.clock.elapsedSimSeconds;
			int peepid = peep.id;
			bool isAdult = !peep.config.peep.child;

			// The start comes from the peep's own rng so peeps spread over the anchors. For
			// example, with 5 anchors and offset 3, the loop visits 3, 4, 0, 1, 2.
			int offset = MideTra.Math.RandomExtensions.Generate( peep.data.ident.rng, 0, anchors.Count );
			for (int x = offset + anchors.Count, i = offset; i < x; ++i) // exlcusive
			{
				int ix = i % anchors.Count; // for looping
				var anchor = anchors[ix];
				if (anchor.sleep != sleep)
				{
					continue;
				}

				bool skip = ( anchor.adultonly && !isAdult ) || ( anchor.childonly && isAdult );
				if (skip)
				{
					continue;
				}

				// Slots the peep already holds aren't released here, so it can end up holding more
				// than one; UnclaimAnchor clears all of them.
				if (TryClaimAnchor(ix, peepid, hours, now))
				{
					return true;
				}
			}

			return false;
		}

		public void UnclaimAnchor(Entity peep)
		{
			for (int i = 0, count = _reservations.Length; i < count; ++i)
			{
				if (_reservations[i].peepid == peep.id)
				{
					_reservations[i] = AnchorReservation.EMPTY;
				}
			}
		}
		
		#endregion
	}

	public class ResidenceComponent : ThrottledComponent
	{
		#region convenience
		
		public ResidenceConfig config			{ get { return _baseConfig as ResidenceConfig; } }
		public ResidenceData data				{ get { return _entity.data.residence; } }

		#endregion
		#region archetype
		
		private Services.Settings.ArchetypeDefinition _arch;
		
		public Services.Settings.ArchetypeDefinition GetArchetype()
		{
			// Filled on first call from data.residents.archetype, so residents must be set then;
			// later calls return the cached definition.
			if ( _arch == null ) 
			{
				_arch = Game.ctx.sim.apts.FindArchetype( data.residents.archetype );
			}
			return _arch;
		}

		public bool HasResidents 
		{
			get { return data.residents != null; }
		}

		public bool HasResidentsWithChildren 
		{
			get { return data.residents != null && data.residents.HasChildren(); }
		}

		public int ResidentCount
		{
			get { return data.residents != null ? data.residents.peeps.Count : 0; }
		}

		public bool CanMoveInNow()
		{
			return !HasResidents && !entity.components.placement.NeedsToBeBuilt();
		}

		#endregion
		#region lifecycle
	
		public override void OnAfterEntityAdded(bool loaded)
		{
			base.OnAfterEntityAdded(loaded);
			_minUpdateDeltaSeconds = 1f;	// don't update too fast or people won't move in when added to a unit

			if (loaded)
			{
				// Loaded units may already have residents, so the kid or no-kid layout is restored
				// here.
				UpdateLayout();
			}
		}
		
		public override void OnBeforeEntityRemoved(bool shutdown)
		{
			// Residents are removed before the base hook runs.
			DoMoveOut(shutdown);
			base.OnBeforeEntityRemoved(shutdown);
		}

		#endregion
	
		protected override void UpdateThrottled(float dt)
		{
			if (!entity.enabled) {
				return;
			}

			// do nothing if under construction, wait for move in
			if (entity.components.placement.NeedsToBeBuilt())
			{
				return;
			}

			// set residence alert: no residents
			if (!HasResidents && !Game.serv.globals.settings.cheats.forcehappy)
			{
				// Added on every throttled update while the unit stays empty; DoMoveIn removes it.
				_entity.components.notif.Add( NotifType.MoveInPending );
			}

			// see if we should spawn
			if ( HasResidents && data.residents.ShouldSpawnResidentPeep )
			{
				MaybeSpawnNextPeep();
			}
		}
		
		#region check spawn happy
		
		private void MaybeSpawnNextPeep() {
			// At most one peep spawns per throttled update, which runs at least 1 sim second
			// apart.
			int idx = data.residents.FindIndexOfNextResidentToSpawn();
			if (idx >= 0) {
				data.residents.tospawn--;
				ResidentData resident = data.residents.peeps[idx]; // okay to modify struct!
				Entity peep = Game.ctx.sim.peeps.SpawnResident(entity, resident, idx);
				resident.id = peep.id;
			}
		}
		#endregion
		
		public bool DoMoveIn() {
			if ( HasResidents ) {
				Logger.Warning("Can't move in twice! " + _entity.GetUniqueName());
				return false;
			}
		
			// Set before UpdateLayout, which picks a layout by whether these residents include
			// children.
			data.residents = Game.ctx.sim.apts.MakeResidentSet(entity);
			
			_entity.components.notif.Remove( NotifType.MoveInPending );

			_entity.components.unit.SaveStatsOnMoveIn();
			
			UpdateLayout();

			// tell services we did this
			Game.ctx.events.Send( Systems.Events.GameEventType.ApartmentMoveIn, entity.id ); // tutorials etc.

			return true;
		}

		public void DoMoveOut(bool shutdown) 
		{
			KillAllResidents(shutdown);

			Game.ctx.events.Send( Systems.Events.GameEventType.ApartmentMoveOut, entity.id );
		}

		public void KillAllResidents(bool shutdown)
		{
			if ( data.residents != null ) 
			{
				foreach (ResidentData resident in data.residents.peeps)
				{
					// The flag passed is the inverse of shutdown.
					Game.ctx.sim.peeps.RemoveResident( resident, !shutdown );
				}
			}

			// This is set even when residents were already null, so HasResidents is false
			// afterwards.
			data.residents = null;
		}
	
		#region layout
		
		private void UpdateLayout()
		{
			// Units with no kid layouts configured keep whatever layout they have.
			if (config.kidlayouts == null || config.kidlayouts.Count == 0)
			{
				return;
			}
		
			string layout = FindLayout();
			_entity.components.sprite.ForceLayoutName( layout );
			_entity.components.sprite.ReplaceLayoutType( LayoutType.Open );
		}
		
		private string FindLayout()
		{
			bool hasChildren = HasResidentsWithChildren;
			
			var layouts = _entity.config.sprite.layouts;
			if (layouts == null)
			{
				Logger.Warning("Missing layouts in residence " + _entity.GetUniqueName() );
				return null;
			}
			
			// The shared static list is cleared before and after use, so it holds nothing between
			// calls.
			tmp_layouts.Clear();
			for ( int i = 0, count = layouts.Count; i < count; i++ ) 
			{
				string layout = layouts[i];
				bool has = config.kidlayouts.Contains( layout );
				if ( ( hasChildren && has ) || ( !hasChildren && !has ) ) 
				{
					tmp_layouts.Add( layout );
				}
			}
			
			string got = null;
			if ( tmp_layouts.Count > 0 ) {
				// Picking by entity id keeps the choice stable for a unit. For example, id 17 with
				// 3 candidates picks index 2.
				int pick = _entity.id % tmp_layouts.Count;
				got = tmp_layouts[ pick ];
			}
			tmp_layouts.Clear();
			return got;
		}

		private static List<string> tmp_layouts = new List<string>(16);
		#endregion
	}

}
