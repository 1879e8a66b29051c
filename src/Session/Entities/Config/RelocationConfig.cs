/*
 * How a unit may be relocated: what it costs in cash and favors, its own requirements, and whether
 * the unit is disabled while its cursor is out.
 */
using Game.Session.Sim;
using Game.Systems.Requirements;
using Game.Systems.Values;

namespace Game.Session.Entities.Config
{
    public class RelocationConfig
    {
        // costs are written positive in the data; the getters give them as (negative) deltas
        public SmartValueConfig cashcost;
        public SmartValueConfig favorscost;
        public bool singletondisable;
        public GameStateRequirements reqs = new GameStateRequirements();   // this unit's own, besides the global ones

        public Money GetCashCost(Entity e)
        {
            return new Money(cashcost != null ? -cashcost.Evaluate(e) : 0f);
        }

        public int GetFavorsCost(Entity e)
        {
            return favorscost != null ? -(int)favorscost.Evaluate(e) : 0;
        }

        public static bool CanBuy(Entity e)
        {
            if (e == null || e.config.unit == null || e.config.unit.relocation == null) { return false; }
            var reloc = e.config.unit.relocation;
            var player = Game.ctx.sim.player;
            return player.CanSpend(reloc.GetCashCost(e)) && player.CanSpendTokens(TokenType.Favors, reloc.GetFavorsCost(e));
        }

        public static bool CanBuyAndReqsPass(Entity e)
        {
            if (!CanBuy(e)) { return false; }
            var reqs = Game.serv.globals.settings.economy.relocation.reqs;
            var ownreqs = e.config.unit.relocation.reqs;
            return (reqs == null || reqs.AllSatisfied(e)) && (ownreqs == null || ownreqs.AllSatisfied(e));
        }
    }
}
