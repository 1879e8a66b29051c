/*
 * Meeting lifecycle states in order: None, Scheduled, Started, Finished.
 */
namespace Game.Session.Entities.Data
{
    public enum MeetingStatus
    {
        None,
        Scheduled,
        Started,
        Finished
    }
}
