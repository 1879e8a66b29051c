/*
 * Scoring categories for service, restaurant, retail and casino, numbered from zero.
 */
namespace Game.Session.Entities.Config
{
    public enum ScoringType
    {
        Service,
        Restaurant,
        Retail,
        Casino,
    }
}
