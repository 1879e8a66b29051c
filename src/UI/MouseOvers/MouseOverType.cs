/*
 * Mouse-over kinds; only None exists, with the value zero.
 */
namespace Game.UI.MouseOvers
{
    public enum MouseOverType
    {
        None,
    }
}
