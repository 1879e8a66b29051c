/*
 * A request for one visitor of a template to come to a target entity (a shop, an event space),
 * optionally as an attendee of an event.
 */
namespace Game.Session.Sim
{
    public struct VisitorSpawnRequest
    {
        public int targetid;
        public string template;
        public int eventid;

        public VisitorSpawnRequest(int targetid, string template, int eventid = 0)
        {
            this.targetid = targetid;
            this.template = template;
            this.eventid = eventid;
        }
    }
}
