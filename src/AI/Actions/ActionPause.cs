/*
 * Waits for a span of simulated time and then ends with success. OnStarted turns whichever
 * duration setting applies into sim seconds and fixes an end time on the game clock. OnUpdate then
 * polls the clock until that end time is reached.
 */
using System;
using Game.Session.Entities;
using Game.Session.Entities.Config;
using Game.Session.Sim;
using MideTra.AI;
using MideTra.Math;
using UnityEngine;
using Action = MideTra.AI.Action;

namespace Game.AI.Actions
{
    public class ActionPause : GameAction
    {
        public float gamehours = 0;
        public float gameminutes = 0;
        public float simseconds = 0;

        /// <summary>
        /// When a range is set, it takes priority over the fixed values. It is rolled with the
        /// agent's own random generator each time the action starts.
        /// </summary>
        public RandomRangeF gamehoursrange = null;
        public RandomRangeF gameminutesrange = null;

        private float _startTime = 0;
        private float _endTime = 0;

        public ActionPause()
        {
        }

        public ActionPause(float simseconds)
        {
            this.simseconds = simseconds;
        }

        /// <summary>
        /// The clone shares the same range objects as this instance rather than copying them.
        /// </summary>
        public override GameAction Clone()
        {
            return new ActionPause
            {
                gamehours = gamehours,
                gameminutes = gameminutes,
                simseconds = simseconds,
                gamehoursrange = gamehoursrange,
                gameminutesrange = gameminutesrange
            };
        }

        internal override void OnStarted()
        {
            base.OnStarted();
            // Sources are tried in this order: hour range, minute range, nonzero hours, nonzero
            // minutes, then raw simseconds. For example, gamehours 0.5 with no ranges gives 0.5
            // times SIM_SECONDS_PER_CALENDAR_HOUR. If every value is zero, the end time equals the
            // start time and the first update stops the action.
            float duration =
                (gamehoursrange != null) ? context.agent.data.ident.rng.Generate(gamehoursrange) * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR
                : (gameminutesrange != null) ? context.agent.data.ident.rng.Generate(gameminutesrange) * GameClock.SIM_SECONDS_PER_CALENDAR_MINUTE
                : (gamehours != 0) ? gamehours * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR
                : (gameminutes != 0) ? gameminutes * GameClock.SIM_SECONDS_PER_CALENDAR_MINUTE
                : simseconds;
            _startTime = Game.ctx.clock.elapsedSimSeconds;
            _endTime = _startTime + duration;
        }

        internal override void OnUpdate()
        {
            base.OnUpdate();
            float time = Game.ctx.clock.elapsedSimSeconds;
            if (time >= _endTime) {
                Stop(true);
            }
        }
    }
}
