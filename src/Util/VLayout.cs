/*
 * Vertical alignment options TOP, CENTER and BOTTOM.
 */
namespace Game.Util
{
    public enum VLayout
    {
        TOP,
        CENTER,
        BOTTOM
    }
}
