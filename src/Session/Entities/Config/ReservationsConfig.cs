/*
 * Reservations settings: the anchors themselves come from the active layout; nothing to set here.
 */
namespace Game.Session.Entities.Config
{
    public class ReservationsConfig : BaseConfig
    {
    }
}
