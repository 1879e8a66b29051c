/*
 * Helpers on support task kinds: which are services asked for by tenants, and the text key that
 * explains each.
 */
namespace Game.Session.Sim
{
    public static class SupportTaskUtil
    {
        public static bool IsService(SupportTaskType type)
        {
            return (int)type >= (int)SupportTaskType.ServiceCourier && type != SupportTaskType.TaskEventPerformance && type != SupportTaskType.TOTAL_TYPES;
        }

        // e.g. "ui.supporttask.servicejanitor"
        public static string GetExplanationStringKey(SupportTaskType type)
        {
            return "ui.supporttask." + type.ToString().ToLowerInvariant();
        }
    }
}
