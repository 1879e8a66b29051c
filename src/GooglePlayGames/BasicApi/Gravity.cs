/*
 * Popup placement values passed through SetGravityForPopups; each number is set explicitly, so
 * declaration order does not determine the values.
 */
namespace GooglePlayGames.BasicApi
{
    public enum Gravity
    {
        TOP = 48,
            
        BOTTOM = 80,
            
        LEFT = 3,
            
        RIGHT = 5,
            
        CENTER_HORIZONTAL = 1
    }
}
