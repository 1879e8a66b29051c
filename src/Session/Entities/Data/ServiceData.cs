/*
 * Saved state of a service: customers, sales and regulars (people with it as favourite) for today,
 * yesterday and the day before.
 */
using Game.Session.Sim;

namespace Game.Session.Entities.Data
{
    public class ServiceData
    {
        public class DayLog
        {
            public int customers;
            public Money revs;
            public int favoritedby;
        }

        public DayLog today = new DayLog();
        public DayLog yesterday = new DayLog();
        public DayLog daybefore = new DayLog();
    }
}
