/*
 * Where a mouse-over is anchored: at the mouse or at a game object.
 */
namespace Game.UI.MouseOvers
{
    public enum MouseOverAnchor
    {
        Mouse,
        GameObject
    }
}
