/*
 * Names the visibility constraints. TOTAL is 4, the number of constraints before it.
 */
using Game.Session.Board;

namespace Game.Components
{
    public enum VisibilityConstraint
    {
        Navigation = 0,
        FollowerSprite = 1,
        GreenScreenMacheen = 2,
        FloorCulling = 3,
        TOTAL = 4,
    }
}
