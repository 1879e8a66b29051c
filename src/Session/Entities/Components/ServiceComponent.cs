/*
 * A service (shop, restaurant, provider): people line up (AddToWaiting) and are served in turn, or
 * sit a while (AddToSitting); each served customer counts in today's log. Keeps daily logs and the
 * count of regulars.
 */
using System;
using System.Collections.Generic;
using Game.Session.Entities.Config;
using Game.Session.Entities.Data;
using Game.Session.Sim;

namespace Game.Session.Entities.Components
{
    public class ServiceComponent : BaseComponent
    {
        private class Visit
        {
            public int peepid;
            public float until;
            public Action<bool> callback;
        }

        private List<Visit> _waiting = new List<Visit>();
        private List<Visit> _sitting = new List<Visit>();
        private float _nextServe;

        public ServiceConfig config { get { return _baseConfig as ServiceConfig; } }
        public ServiceData data { get { return _entity.data.service; } }

        public override void OnBeforeEntityRemoved(bool shutdown)
        {
            // everyone waiting or sitting gives up (a line's callback takes "timed out", a seat's "sat the time out")
            var waiting = new List<Visit>(_waiting);
            var sitting = new List<Visit>(_sitting);
            _waiting.Clear();
            _sitting.Clear();
            if (!shutdown) { foreach (var v in waiting) { v.callback(true); } foreach (var v in sitting) { v.callback(false); } }
            base.OnBeforeEntityRemoved(shutdown);
        }

        public bool AddToWaiting(Entity agent, float timeoutSimSeconds, Action<bool> callback)
        {
            if (!_entity.enabled || _waiting.Count >= config.maxwaiting) { return false; }
            _waiting.Add(new Visit { peepid = agent.id, until = Game.ctx.clock.elapsedSimSeconds + timeoutSimSeconds, callback = callback });
            return true;
        }

        public void AddToSitting(Entity agent, Action<bool> callback)
        {
            float hours = config.sithours;
            _sitting.Add(new Visit { peepid = agent.id, until = Game.ctx.clock.elapsedSimSeconds + hours * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR, callback = callback });
        }

        public void Update()
        {
            if (_entity == null || !_entity.initialized) { return; }
            float now = Game.ctx.clock.elapsedSimSeconds;

            // seated people are done after their time
            for (int i = _sitting.Count - 1; i >= 0; i--)
            {
                var v = _sitting[i];
                if (now >= v.until) { _sitting.RemoveAt(i); v.callback(true); }
            }

            // serve the head of the line, drop those who waited too long
            if (_waiting.Count > 0 && now >= _nextServe)
            {
                var v = _waiting[0];
                _waiting.RemoveAt(0);
                data.today.customers++;
                data.today.revs += (Money)config.revenue;
                int servers = Math.Max(1, config.capacity);
                _nextServe = now + config.servicehours * GameClock.SIM_SECONDS_PER_CALENDAR_HOUR / servers;
                v.callback(false);
            }
            for (int i = _waiting.Count - 1; i >= 0; i--)
            {
                var v = _waiting[i];
                if (now >= v.until) { _waiting.RemoveAt(i); v.callback(true); }
            }
        }

        // the service can't keep up: some unit's request for what it provides has timed out
        public static bool IsServiceOverloaded(Entity e, SupportTaskType servicerole)
        {
            if (servicerole == SupportTaskType.None || !e.enabled) { return false; }
            return Game.ctx.sim.support.IsServiceNeededAndTimedOut(servicerole, true, true, 0);
        }

        public void UpdateRegulars(int delta)
        {
            data.today.favoritedby = Math.Max(0, data.today.favoritedby + delta);
        }

        // new day: today becomes yesterday; regulars carry over
        public void RotateIncomeLogs()
        {
            data.daybefore = data.yesterday;
            data.yesterday = data.today;
            data.today = new ServiceData.DayLog { favoritedby = data.yesterday.favoritedby };
        }

        // yesterday's sales against the rent the tenant pays: -1 (all loss) .. 1 (all profit)
        public float CalculateProfitabilityFraction()
        {
            float revs = (float)data.yesterday.revs;
            float costs = 0f;
            if (_entity.components.unit != null)
            {
                costs = (int)_entity.components.unit.GetRentContractualActuallyPaid();   // the tenant's rent
            }
            float scale = Math.Max(revs, costs);
            return scale <= 0f ? 0f : (revs - costs) / scale;
        }
    }
}
