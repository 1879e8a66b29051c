/*
 * Happiness thresholds shared by peeps and units, on the 0..1 happiness scale: below Bad is unhappy,
 * from Ok up counts as happy, from Good up as very happy.
 */
namespace Game.Session.Entities.Data
{
    public static class PeepConstants
    {
        public const float HappinessBad = 0.25f;
        public const float HappinessOk = 0.5f;
        public const float HappinessGood = 0.75f;
    }
}
