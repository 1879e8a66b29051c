/*
 * String identifiers for two consultant upgrades, kept as constants so that callers share one
 * spelling.
 */
namespace Game.Session.Sim
{
    public static class ConsultantUpgradeConstants
    {
        public const string BUILDING_WORKERS = "cons-c-4";
        public const string SERVICE_WORKERS = "cons-c-5";
    }
}
