/*
 * Records the units that moved out, holding each one's time, position, move-out type, name,
 * template, satisfaction and reasons, and keeps them in a stats list that can be searched by
 * rubble id. A record expires once its rubble list is empty or seven calendar days of sim time
 * have passed.
 */
using Game.Session.Board;
using Game.Session.Entities;
using Game.Systems.Events;
using System;
using System.Collections.Generic;
using Game.Session.Entities.Components;
using UnityEngine;

namespace Game.Session.Sim
{
    public class MoveOutUnitRecord
    {
        public static readonly float EXPIRATION_DELAY_SIMSECONDS = 7f * GameClock.SIM_SECONDS_PER_CALENDAR_DAY;

        public float time;
        public GridPos pos;
        public MoveOutType type;
        public string name;
        public string template;
        public float satvalue;
        public List<int> rubbleIds = new List<int>();
        public List<string> reasons = new List<string>();

        public bool IsReadyForExpiration()
        {
            // Example: a record made at time 100 expires once elapsed sim seconds exceed 100 plus
            // seven days' worth of sim seconds.
            return (rubbleIds.Count == 0) || (Game.ctx.clock.elapsedSimSeconds > time + EXPIRATION_DELAY_SIMSECONDS);
        }

        public static MoveOutUnitRecord Make(Entity e, float now, MoveOutType type)
        {
            var record = new MoveOutUnitRecord
            {
                time = now,
                type = type,
                template = e.config.template,
                pos = e.components.placement.GetGridPosition()
            };

            // Entities without unit data keep a null name, a zero satvalue and an empty reasons
            // list.
            if (e.data.unit != null)
            {
                // Falls back to the localized name or category when the unit has no instance.
                record.name = e.data.unit.instance != null ? e.data.unit.instance.name : e.config.unit.GetLocalizedNameOrCategory();
                record.satvalue = e.data.unit.satvalue.current;
                record.reasons = UI.Session.FeedbackUtil.PopulateSatisfactionReasons(e, false, null);
            }

            return record;
        }
    }

    public class MoveInOutStats
    {
        public float lastMoveOutTime;
        public List<MoveOutUnitRecord> records = new List<MoveOutUnitRecord>();

        public float GetDaysSinceLastMoveOut()
        {
            // Gives fractional days; while lastMoveOutTime is zero, this counts from sim time
            // zero.
            return (Game.ctx.clock.elapsedSimSeconds - lastMoveOutTime) / GameClock.SIM_SECONDS_PER_CALENDAR_DAY;
        }

        public MoveOutUnitRecord FindByRubbleId(int rubbleId)
        {
            for (var i = 0; i < records.Count; i++)
            {
                var record = records[i];
                // The first matching record wins; the method returns null when no record holds the
                // id.
                if (record.rubbleIds.Contains(rubbleId))
                {
                    return record;
                }
            }

            return null;
        }
    }
}
