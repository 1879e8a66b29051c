/*
 * Gender codes M, F and U, numbered 0 to 2 in that order.
 */
namespace Game.Session.Entities.Data
{
    public enum Gender
    {
        M,
        F,
        U
    }
}
