/*
 * Saved state of a person: where they work, live, visit or stay (hotel), their name, gender and
 * colours, happiness, memory, thought log, favourites and the time of their last schedule decision.
 */
using System.Collections.Generic;
using MideTra.Math;
using Game.Services;

namespace Game.Session.Entities.Data
{
    /// <summary>
    /// The ids workid, homeid, visitid, spawnerid and hotelroomid use 0 for none, as HasWorkHere,
    /// HasHomeHere and IsPrimaryHotelRoomGuest test. workstation starts at -1 instead.
    /// </summary>
    public class PeepData
    {
        /// <summary>
        /// Stores the event id together with whether the person is at that event now.
        /// </summary>
        public struct EventState
        {
            public int eventid;
            public bool atevent;
        }

        /// <summary>
        /// AddThought keeps the log at this many entries or fewer by dropping the oldest one.
        /// </summary>
        public const int MAX_LOG = 8;

        public int workid;
        public int homeid;
        public int visitid;
        public int spawnerid;
        public int workstation = -1;

        public string name;
        public Gender gender;
        public int age;
        public byte[] palette = new byte[4];

        public PController happiness = new PController(0, 1, 1, 1);
        public float lastdec;
        public PeepMemory memory = new PeepMemory();
        public List<PeepLogEntry> log = new List<PeepLogEntry>();
        public PeepFaves faves = new PeepFaves();

        public int hotelroomid;
        public string hotelguestid;
        public int hotelguestrate;
        public int hotellastpaiddate;
        public EventState eventstate;

        public bool HasWorkHere { get { return workid != 0; } }
        public bool HasHomeHere { get { return homeid != 0; } }

        // the guest of a room who pays for it
        public bool IsPrimaryHotelRoomGuest { get { return hotelroomid != 0 && hotelguestrate > 0; } }

        public void SetNameEscaped(string newname)
        {
            // Strips '<' and '>' as UnitInstanceData does, so person and unit names get the same
            // cleaning.
            name = UnitInstanceData.EscapeName(newname);
        }

        public bool HasThought(PeepThought thought)
        {
            // This is a linear scan. It stays cheap because AddThought caps the log at MAX_LOG
            // entries.
            for (int i = 0, cnt = log.Count; i < cnt; i++) { if (log[i].thought == thought) { return true; } }
            return false;
        }

        public void AddThought(PeepThought thought, float valence, float time)
        {
            log.Add(new PeepLogEntry { thought = thought, valence = valence, time = time });
            // The log is ordered oldest first. When a ninth thought arrives, the count becomes 9
            // and index 0 is removed, so eight entries remain and the newest is last.
            if (log.Count > MAX_LOG) { log.RemoveAt(0); }
        }

        public static Gender MakeRandomGender(IRandom rng)
        {
            // Each gender has an even chance. The draw uses the caller's generator, so a seeded
            // generator gives a repeatable result.
            return rng.GenerateFloat() < 0.5f ? Gender.M : Gender.F;
        }

        public static string GetLastThought(Entity peep)
        {
            var log = peep.data.peep.log;
            if (log.Count == 0) { return string.Empty; }
            // The newest entry is the last one. Its localization key is "thought." followed by the
            // thought's enum name in lower case. An empty log gives an empty string.
            return Loc.Get("thought." + log[log.Count - 1].thought.ToString().ToLowerInvariant());
        }
    }
}
