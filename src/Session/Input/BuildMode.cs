/*
 * Build modes: Default is 0, Extended is 1 and Skybridge is set to 10.
 */
namespace Game.Session.Input
{
    public enum BuildMode
    {
        Default,
        Extended,

        Skybridge = 10,
    }
}
