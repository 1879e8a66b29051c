/*
 * Names which kind of tenant a service serves: office, residential or hotel, with None at 0.
 */
using UnityEngine;
using Game.Services.Platform;
using Game.Session.Assets;
using Game.Session.Entities.Config;

namespace Game.Services.Settings
{
    public enum ServiceType
    {
        None = 0,
        OfficeService = 1,
        ResidentialService = 2,
        HotelService = 3,
    }
}
