/*
 * Person settings of a template: its daily schedule, the support tasks it performs, whether it is
 * a child or a hotel guest, the cart it pushes, and how it picks favourite places.
 */
using System.Collections.Generic;
using Game.Session.Sim;

namespace Game.Session.Entities.Config
{
    public class PeepConfig : BaseConfig
    {
        public enum HotelGuestType
        {
            None,
            Business,
            Tourist,
        }

        public string schedule;
        public List<SupportTaskType> tasktypes;
        public bool child;
        public HotelGuestType hotelguest;
        public string cart;                 // template of the cart entity, or null
        public PeepFavConfig favs;

        public bool hasCart { get { return !string.IsNullOrEmpty(cart); } }
        public bool hasSupportTasks { get { return tasktypes != null && tasktypes.Count > 0; } }
        public bool isHotelGuest { get { return hotelguest != HotelGuestType.None; } }
    }
}
