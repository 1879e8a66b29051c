/*
 * One thought in a person's log: what, how good or bad (valence), and when (sim seconds).
 */
namespace Game.Session.Entities.Data
{
    public class PeepLogEntry
    {
        public PeepThought thought;
        public float valence;
        public float time;
    }
}
