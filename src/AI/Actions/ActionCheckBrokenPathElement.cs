/*
 * Checks whether a path element the agent is about to use is broken and, if it is, makes the agent
 * complain before carrying on. OnStarted either interrupts the owning script with the sequence
 * built by MakeComplaintActions or finishes at once. The elevator wait reuses the same sequence.
 */
using System.Collections.Generic;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Session.Sim;
using MideTra.AI;
using UnityEngine;

namespace Game.AI.Actions
{
    public class ActionCheckBrokenPathElement : GameAction
    {
        public const float COMPLAINT_VALENCE_CHANGE = -0.1f;
        public const float COMPLAINT_LENGTH_HOURS = 0.4f;

        public int pathid;

        public ActionCheckBrokenPathElement() : this(0)
        {
        }

        public ActionCheckBrokenPathElement(int pathid)
        {
            this.pathid = pathid;
        }

        /// <summary>
        /// Builds a new list on every call, so each interruption gets its own action instances: an
        /// unhappy animation, a broken-path thought at -0.1 valence, then a pause of 0.4 game
        /// hours.
        /// </summary>
        public static List<Action> MakeComplaintActions()
        {
            return new List<Action>()
            {
                new ActionSetAnimation
                {
                    name = PeepAnim.PeepUnhappy
                },
                new ActionLogThought
                {
                    thought = PeepThought.PathFailBroken,
                    valence = COMPLAINT_VALENCE_CHANGE
                },
                new ActionPause
                {
                    gamehours = COMPLAINT_LENGTH_HOURS
                }
            };
        }

        public override GameAction Clone()
        {
            return new ActionCheckBrokenPathElement
            {
                pathid = pathid
            };
        }

        internal override void OnStarted()
        {
            base.OnStarted();
            var entity = Game.ctx.entityman.Find(pathid);
            var ignoresBreakage = agent.components.peep.DoesIgnoreBreakage();
            if (!ignoresBreakage && entity != null && entity.components.placement != null &&
                entity.components.placement.IsBroken) {
                var gamescript = Script as GameScript;
                gamescript.InterruptWithActions(MakeComplaintActions());
            }
            else {
                Stop(true);
            }
        }

        /// <summary>
        /// This runs only after OnStarted took the interrupt path, because the other path stops at
        /// once; the action then ends with success on its first update.
        /// </summary>
        internal override void OnUpdate()
        {
            base.OnUpdate();
            Stop(true);
        }
    }
}
