/*
 * Placement mode for a utility closet or meter: placed like any other entity, with the pipes of
 * its utility shown while placing.
 */
using System;
using Game.Session.Board;

namespace Game.Session.Input
{
    public class BuyUtilityEntityInputMode : BuyEntityInputMode
    {
        public RangeType type { get; private set; }

        public BuyUtilityEntityInputMode(string template, RangeType type, Action<bool> finishCallback = null)
            : base(template, finishCallback)
        {
            this.type = type;
        }

        public override void OnHandlerActivated()
        {
            base.OnHandlerActivated();
            ctx.sim.infra.display.SetPipeOverride(this, type);
        }

        public override void OnHandlerDeactivated()
        {
            ctx.sim.infra.display.ClearPipeOverride(this);
            base.OnHandlerDeactivated();
        }
    }
}
