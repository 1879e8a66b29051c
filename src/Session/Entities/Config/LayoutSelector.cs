/*
 * Names the layout groups a selector can pick, with None as the zero default.
 */
namespace Game.Session.Entities.Config
{
    public enum LayoutSelector
    {
        None,
        Vending,
        Hvac,
        Hotelrooms,
        Eventspaces,
    }
}
