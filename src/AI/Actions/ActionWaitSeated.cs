/*
 * Seats an agent at a service entity and keeps it waiting there until the service reports back.
 * OnStarted finds the target and poses the agent, either on an anchor the agent has claimed on the
 * target or with a random fallback animation. It then registers the agent for sitting, with
 * OnFinished as the callback, and sets a deadline on the simulation clock. OnFinished stops the
 * action with the flag it receives. Once the deadline has passed, OnUpdate stops the action only
 * if the target or its service has gone.
 */
using System.Collections.Generic;
using MideTra.Math;
using Game.Session.Board;
using Game.Services.Settings;
using Game.Session.Entities;
using Game.Session.Entities.Components;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Services;

namespace Game.AI.Actions
{
    public class ActionWaitSeated : GameAction
    {
        /// <summary>
        /// Added to the simulation time at start to form the deadline; for example, a start at 120
        /// gives a deadline of 130.
        /// </summary>
        public static readonly int timeoutSimSeconds = 10;

        // The resting animation if no anchors are used at this service.
        public List<PeepAnim> fallbackanims;

        private float _startTime;
        private float _endTime;

        public ActionWaitSeated()
        {
        }

        public override GameAction Clone()
        {
            return new ActionWaitSeated() { fallbackanims = fallbackanims };
        }

        internal override void OnStarted()
        {
            base.OnStarted();

            Entity target = Game.ctx.entityman.Find(context.targetid);
            // A missing target, or one without a service component, ends the action at once,
            // before any animation or registration happens.
            if (target == null || target.components.service == null)
            {
                Stop(false);
                return;
            }

            PlayAnimation(target);

            // The service later calls OnFinished and passes whether the wait timed out.
            target.components.service.AddToSitting(context.agent, OnFinished);

            _startTime = Game.ctx.clock.elapsedSimSeconds;
            _endTime = _startTime + timeoutSimSeconds;
        }

        private void OnFinished(bool timedout)
        {
            if (!IsActive)
            {
                // There was a problem.
                // We're trying to finish after another action has already started.
                // Just ignore.
                return;
            }

            Stop(timedout);
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();

            if (context == null)
            {
                Logger.Warning("Lost context!");
                Stop(false);
                return;
            }

            float now = Game.ctx.clock.elapsedSimSeconds;
            // Past the deadline the target is looked up again on every frame, but the action keeps
            // running as long as the target and its service still exist.
            if (now >= _endTime)
            {
                // A failsafe in case we missed the subscription to the finish
                Entity target = Game.ctx.entityman.Find(context.targetid);
                if (target == null || target.components.service == null)
                {
                    Stop(false);
                    return;
                }
            }
        }

        private void PlayAnimation(Entity target)
        {
            bool triedtouseanchor = TryUseClaimedAnchor(target);
            // If the anchor has no animation for the agent's gender, the agent has already been
            // moved onto the anchor but still gets a fallback animation.
            if (!triedtouseanchor)
            {
                // Pick a resting anim at random
                PeepAnim anim = context.agent.data.ident.rng.PickElement(fallbackanims);
                context.agent.components.peep.PlayAnimation(anim, true, false);
            }
        }

        private bool TryUseClaimedAnchor(Entity target)
        {
            Entity agent = context.agent;

            ReservationsComponent reservations = target.components.reservations;
            if (reservations == null)
            {
                return false;
            }

            AnchorReservedDef? anchoropt = reservations.FindClaimedAnchorOrNull(agent);
            if (anchoropt == null)
            {
                return false;
            }

            WorldPos? worldpos = target.components.placement.GetWorldPosition();
            if (worldpos == null)
            {
                return false;
            }

            // WorldPos is a struct, so pos is a copy and the target's own position is untouched;
            // for example, a target at (10,4) with anchor dx 1 and dy -1 places the agent at
            // (11,3).
            WorldPos pos = (WorldPos)worldpos;
            AnchorReservedDef anchor = (AnchorReservedDef)anchoropt;
            pos.x += anchor.dx;
            pos.y += anchor.dy;
            agent.components.placement.MoveWorld(pos);

            string anim = agent.data.peep.gender == Gender.F ? anchor.animf : anchor.animm;
            if (anim == null)
            {
                return false;
            }

            // Don't call PlayAnimation because we don't want PeepComponent to look for a chair
            agent.components.sprite.SetAnimation(anim);

            return true;
        }
    }
}
