/*
 * Golden age states None, Available and Active, numbered 0 to 2.
 */
namespace Game.Session.Sim
{
    public enum GoldenAgeStatus
    {
        None,
        Available,
        Active,
    }
}
