/*
 * Tracks one meeting: its status, its day, its daily time interval and how many are left to spawn.
 */
using Game.Session.Entities.Config;

namespace Game.Session.Entities.Data
{
    public struct MeetingInfo
    {
        public MeetingStatus status;
        public int day;
        public DailyInterval time;
        public int lefttospawn;
    }
}
