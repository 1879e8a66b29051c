/*
 * Holds one performer offer for an event: it is generated with a randomized cost, name and list
 * expiry, then tracked through the Waiting and Booked states along with its event scheduling
 * fields. Its definitions are looked up by id from the hotel settings on first access and cached.
 * Whether it can be booked depends on the player's money and tokens, the definition's
 * requirements, a ready event space of each required type, and a free hotel room. Ticket revenue
 * and the attendee range both scale with ticketpricemultiplier.
 */
using Game.Services.Settings;
using Game.Session.Entities;
using MideTra.Math;
using Game.Session.Entities.Data;
using UnityEngine;
using System.Linq;
using Game.Util;

namespace Game.Session.Sim {
  public class PerformerRecord {
    public static readonly FloatRange MULTIPLIER_RANGE = new FloatRange() {
      from = 0.0f, to = 2.0f
    };

    public int eventid;
    public string performerdef;
    public string performerpool;
    public string name;
    public string category;
    public Gender gender = Gender.F;
    public int cashcost;
    public PerformerRecord.State state;
    /// <summary>
    /// This is an absolute sim-seconds timestamp, set in Generate from the current clock plus the
    /// drawn number of days.
    /// </summary>
    public float waitexpiration;
    /// <summary>
    /// A value of 1 leaves both the ticket price and the price-to-peeps conversion input at base.
    /// </summary>
    public float ticketpricemultiplier = 1.0f;

    public int eventroom;
    public int eventday;
    public FloatRange eventtimes; // event playout window
    public int eventattendees;
    public bool attendeesnotified;
    public int attendeespaid;
    public int roomid; // start-room
    public int peepid; // room-peep
    public bool isWaiting { get => state == State.Waiting; }
    public bool isBooked { get => state == State.Booked; }

    private PerformerDef _def;
    public PerformerDef def {
      get {
        // Only a non-null result is cached, so a failed lookup is retried on each access. Changing
        // performerdef after a successful lookup does not refresh it.
        if (_def == null) {
          _def = serv.globals.settings.hotels.FindPerformerDefById(performerdef);
        }
        return _def;
      }
    }

    private HotelGuestDef _guestdef;
    public HotelGuestDef guestdef {
      get {
        if (_guestdef == null) {
          _guestdef = serv.globals.settings.hotels.FindGuestDefById(performerpool);
        }
        return _guestdef;
      }
    }

    public UIState GetBookingState() {
      // Booked takes priority; otherwise the offer is Available only if CanBeBooked passes, and
      // Locked if not.
      return isBooked ? UIState.Booked : (CanBeBooked() ? UIState.Available : UIState.Locked);  
    }

    private bool CanBeBooked() {
      if (isBooked)
        return false;
      if (!ctx.sim.player.CanSpend((Money)cashcost))
        return false;
      // Each token cost entry is checked on its own, and the first one the player cannot afford
      // fails the check.
      if (def.tokencosts != null) {
        for (int i = 0, c = def.tokencosts.Count; i < c; i++) {
          var tc = def.tokencosts[i];
          if (!ctx.sim.player.CanSpendTokens(tc.token, tc.GetCostRounded()))
            return false;
        }
      }
      if (!def.reqs.AllSatisfied(null))
        return false;
      // Every listed event space type needs at least one ready entity.
      for (int i = 0, c = def.eventspaces.Count; i < c; i++) {
        if (!IsAnyEventSpaceOfThisTypeReady(def.eventspaces[i]))
          return false;
      }
      EventSpaceManager.FindPerformerHotelRoom(def, out Entity roomEntity, out bool foundAvailableRoom);
      // The check needs both a room entity and the found-available flag.
      if (roomEntity == null || !foundAvailableRoom)
        return false;
      return true;
    }

    public bool IsAnyEventSpaceOfThisTypeReady(string space) {
      var entities = ctx.entityman.GetCachedEntitiesByTemplateUnsafe(space);
      // If no entities are cached for that template, the result is false.
      return entities != null
        && entities.Any(e => ctx.sim.eventspaces.IsEventSpaceReadyToAssign(e));
    }

    public Money GetPeepTicketRev() {
      // The cast to Money happens after multiplying: a price of 50 with multiplier 1.5 gives 75.
      return (Money)(
        def.ticketprice.Evaluate() * ticketpricemultiplier
      );
    }

    public RandomRange GetPeepRangeEffective() {
      float peepsBase0 = def.minpeeps.Evaluate();
      float peepsBase1 = def.maxpeeps.Evaluate();
      // Example: min 10, max 20 and conversion 0.5 give 5 to 10. Math.Round rounds to even by
      // default, so 2.5 becomes 2.
      float convert = def.pricetopeepconversion.Eval(ticketpricemultiplier);
      return new RandomRange { from = (int)System.Math.Round(peepsBase0 * convert), to = (int)System.Math.Round(peepsBase1 * convert) };
    }

    public int GetUIImageIndex() {
      // Index 0 or 1 means a non-entertainer, female or male; index 2 or 3 means an entertainer,
      // female or male.
      return def.IsEntertainer() ? (gender == Gender.F ? 2 : 3) : (gender == Gender.F ? 0 : 1);
    }

    public PerformerDef.PerformerType FindPerformerTypeOrNull() {
      if (performerpool == null)
        return null;
      // The type is matched by its pool string among the definition's performer types.
      for (int i = 0; i < def.performers.Count; i++) {
        if (def.performers[i].performerpool == performerpool)
          return def.performers[i];
      }
      return null;
    }

    public void ResetNameAndCategory(IRandom rng) {
      var performer = FindPerformerTypeOrNull();
      if (performer != null) {
        // If no matching type is found, the name and category are left unchanged.
        this.name = serv.loc.GetPattern(performer.locpattern, rng);
        this.category = serv.loc.GetValue(performer.loccat, rng);
      }
    }

    public static int SortByBookedThenCashCost(PerformerRecord a, PerformerRecord b) {
      // Booked records come first, then lower cash cost, then name order.
      if (a.isBooked && !b.isBooked) return -1;
      if (b.isBooked && !a.isBooked) return 1;
      if (a.cashcost != b.cashcost) return a.cashcost - b.cashcost;
      return string.Compare(a.name, b.name);
    }

    public static PerformerRecord Generate(
        int eventid,
        PerformerDef def,
        PerformerDef.PerformerType performer,
        IRandom rng) {

      float cashplusminus = def.cashcostplusminus.Evaluate();
      float waitexpiration = rng.Generate(def.daysonlist);
      float cashcostu = def.cashcost.Evaluate();
      // The cost is drawn within ± cashcostplusminus of the base, rounded, then passed through
      // MathUtil.SnapTo with 100.
      int cashcost = MathUtil.SnapTo((int)System.Math.Round(rng.Generate(new RandomRangeF(cashcostu - cashplusminus, cashcostu + cashplusminus))), 100);

      return new PerformerRecord {
        eventid = eventid,
        performerdef = def.id,
        name = serv.loc.GetPattern(performer.locpattern, rng),
        category = serv.loc.GetValue(performer.loccat, rng),
        gender = performer.gender,
        cashcost = cashcost,
        performerpool = performer.performerpool,
        state = State.Waiting,
        waitexpiration = ctx.clock.elapsedSimSeconds + waitexpiration * GameClock.SIM_SECONDS_PER_CALENDAR_DAY
      };
    }

    public enum State {
      Waiting,
      Booked
    }

    public enum UIState {
      Available,
      Booked,
      Locked // Not enough funds, already maxed, already performed
    }
  }
}
