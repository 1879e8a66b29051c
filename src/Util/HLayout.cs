/*
 * Horizontal alignment options LEFT, CENTER and RIGHT.
 */
namespace Game.Util
{
    public enum HLayout
    {
        LEFT,
        CENTER,
        RIGHT
    }
}
