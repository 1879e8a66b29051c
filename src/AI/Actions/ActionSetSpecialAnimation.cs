/*
 * Plays an anchor-specific animation for an agent holding a reservation at a target, or a default
 * animation otherwise. The abstract base finds the anchor the agent has claimed on the target,
 * picks the female or male animation, and lets subclasses adjust the agent's position through
 * PostProcessAnchor. The home variant finishes at once. The vending variant also moves the agent
 * onto the anchor and stays active for a set number of game hours.
 */
using Game.Services.Settings;
using Game.Session.Board;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;

namespace Game.AI.Actions
{
    public abstract class ActionSetSpecialAnimationAbstract : GameAction
    {
        protected abstract PeepAnim GetDefaultAnim();
        protected abstract Entity FindTarget();

        protected ActionSetSpecialAnimationAbstract()
        {
        }

        /// <summary>
        /// When this is true, OnStarted stops the action right after choosing the animation. A
        /// subclass that needs a timed wait overrides it to false.
        /// </summary>
        protected virtual bool instant => true;

        internal override void OnStarted()
        {
            base.OnStarted();
            var playSpecial = PlaySpecialAnimation();
            if (!playSpecial) {
                context.agent.components.peep.PlayAnimation(GetDefaultAnim());
            }

            if (instant) {
                Stop(true);
            }
        }

        /// <summary>
        /// Returns false, leaving the default animation to OnStarted, when the target is gone, has
        /// no reservations component, or has no anchor claimed by this agent.
        /// </summary>
        private bool PlaySpecialAnimation()
        {
            var agent = context.agent;
            var peep = agent.data.peep;
            var target = FindTarget();
            if (target == null || target.components.reservations == null) {
                return false;
            }

            var reserve = target.components.reservations.FindClaimedAnchorOrNull(agent);
            if (reserve == null) {
                return false;
            }

            var anchor = reserve.Value;
            // Gender F takes animf and any other value takes animm. The animation is set on the
            // sprite directly rather than through the peep component.
            var anim = (peep.gender == Gender.F) ? anchor.animf : anchor.animm;

            agent.components.sprite.SetAnimation(anim);
            PostProcessAnchor(target, anchor);
            return true;
        }

        protected virtual void PostProcessAnchor(Entity target, AnchorReservedDef anchor)
        {
        }
    }

    public class ActionSetSpecialHomeAnimation : ActionSetSpecialAnimationAbstract
    {
        public PeepAnim defaultAnim;

        public ActionSetSpecialHomeAnimation()
        {
        }

        public override GameAction Clone()
        {
            return new ActionSetSpecialHomeAnimation
            {
                defaultAnim = defaultAnim
            };
        }

        protected override Entity FindTarget()
        {
            return Game.ctx.entityman.Find(context.agent.data.peep.homeid);
        }

        protected override PeepAnim GetDefaultAnim()
        {
            return defaultAnim;
        }
    }

    public class ActionWaitVending : ActionSetSpecialAnimationAbstract
    {
        public float gamehours;

        private float _starttime = 0;

        public PeepAnim defaultAnim = PeepAnim.PeepShop;
        private WorldPos _startpos = new WorldPos();

        public ActionWaitVending()
        {
        }

        public override GameAction Clone()
        {
            return new ActionWaitVending
            {
                defaultAnim = defaultAnim,
                gamehours = gamehours
            };
        }

        /// <summary>
        /// The action stays active so that OnUpdate can time the wait.
        /// </summary>
        protected override bool instant => false;

        protected override Entity FindTarget()
        {
            return Game.ctx.entityman.Find(context.targetid);
        }

        protected override PeepAnim GetDefaultAnim()
        {
            return defaultAnim;
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();
            // The stop time is recomputed from _starttime on each update. For example, gamehours
            // 0.25 ends the wait a quarter of SIM_SECONDS_PER_CALENDAR_HOUR after the start.
            float stoptime = _starttime + gamehours * Session.Sim.GameClock.SIM_SECONDS_PER_CALENDAR_HOUR;
            float currtime = Game.ctx.clock.elapsedSimSeconds;
            if (currtime >= stoptime) {
                // Keeps the agent's current x but returns it to the starting y, undoing the
                // vertical part of the anchor offset.
                var newpos = new WorldPos(agent.data.placement.worldpos.x, _startpos.y);
                agent.components.placement.MoveWorld(newpos);
                agent.components.peep.PlayAnimation(GetDefaultAnim());
                Stop(true);
            }
        }

        internal override void OnStarted()
        {
            // The start time and position are captured before base.OnStarted, because
            // PostProcessAnchor may move the agent there. _startpos must hold the place the agent
            // had before that move.
            _starttime = Game.ctx.clock.elapsedSimSeconds;
            _startpos = agent.data.placement.worldpos;
            base.OnStarted();
        }

        protected override void PostProcessAnchor(Entity target, AnchorReservedDef anchor)
        {
            var anchorpos = target.components.placement.GetWorldPosition();
            // A target without a world position leaves the agent where it is.
            if (anchorpos == null) {
                return;
            }

            var pos11 = anchorpos.Value;
            var pos = pos11.Add(new WorldPos(anchor.dx, anchor.dy));
            agent.components.placement.MoveWorld(pos);
        }
    }
}
