/*
 * Serializable rule for one service request: its task type, probability, work hours, timeout hours
 * and effect, a business-hours-only flag and the daily hours in which it spawns.
 */
using Game.Session.Sim;
using System;

namespace Game.Session.Entities.Config
{
    [Serializable]
    public struct ServiceRequestConfig
    {
        public SupportTaskType tasktype;
        public float probability;
        public float workhours;
        public float timeouthours;
        public float timeouteffect;
        public bool businesshoursonly;
        public DailyInterval taskspawnhours;
    }
}
