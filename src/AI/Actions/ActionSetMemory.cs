/*
 * Stores a named true or false memory on the agent that lasts for a given number of game hours,
 * then finishes at once.
 */
using Game.Session.Entities;
using Game.Session.Entities.Data;
using Game.Session.Sim;
using UnityEngine;

namespace Game.AI.Actions
{
    public class ActionSetMemory : GameAction
    {
        public string name;
        public bool value;
        public float hours;

        public ActionSetMemory()
        {
        }

        public override GameAction Clone()
        {
            return new ActionSetMemory
            {
                name = name,
                value = value,
                hours = hours
            };
        }

        internal override void OnStarted()
        {
            base.OnStarted();
            // Hours become an absolute expiry time on the sim clock. For example, hours 2 gives
            // the current elapsed time plus 2 times SIM_SECONDS_PER_CALENDAR_HOUR.
            var seconds = hours * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR;
            var endtime = Game.ctx.clock.elapsedSimSeconds + seconds;
            context.agent.data.peep.memory.AddMemory(endtime, name, value);
            Stop(true);
        }
    }
}
