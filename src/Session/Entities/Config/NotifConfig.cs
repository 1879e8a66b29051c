/*
 * Notification settings: the notification kinds this entity never shows.
 */
using System.Collections.Generic;
using Game.Session.Entities.Components;

namespace Game.Session.Entities.Config
{
    public class NotifConfig : BaseConfig
    {
        public List<NotifType> inhibit;

        public bool IsInhibited(NotifType type)
        {
            return inhibit != null && inhibit.Contains(type);
        }
    }
}
