/*
 * Clock state that holds the time as a float count of seconds.
 */
namespace Game.Session.Sim
{
    public struct GameClockState
    {
        public float seconds;
    }
}
