/*
 * Classifies simulated people by role. NotYetComputed is 0, so it is the value of any unset
 * PeepType field.
 */
using UnityEngine;

namespace Game.Session.Entities.Components
{
    public enum PeepType
    {
        NotYetComputed = 0,
        Resident = 1,
        Visitor = 2,
        ServiceWorker = 3,
        OfficeWorker = 4,
        OtherWorker = 5,
        Repair = 6,
        Builder = 7,
        HotelGuestTourist = 8,
        HotelGuestBusiness = 9,
    }
}
