/*
 * Service settings of a shop, restaurant or service provider: its scoring kind, category text,
 * how many it serves at once, how long one waits and one sits, and what a visit brings in.
 */
namespace Game.Session.Entities.Config
{
    public class ServiceConfig : BaseConfig
    {
        public ScoringType servicetype;
        public string servicecat;
        public int capacity = 4;            // people served (or seated) at once
        public int maxwaiting = 8;          // people in line
        public float servicehours = 0.25f;  // time to serve one person
        public float sithours = 0.5f;       // time one person sits
        public float revenue;               // tenant's sales per customer
    }
}
