/*
 * Names the categories that achievements are tracked under, numbered without gaps from None at 0
 * to HotelEvent at 18.
 */
using UnityEngine;
using Game.Session.Assets;
using Game.Session.Board;
using Game.Session.Entities.Config;

namespace Game.Services.Settings
{
    public enum AchievementType
    {
        None = 0,
        Daily = 1,
        Ratings = 2,
        BoardStats = 3,
        Buzz = 4,
        Contracts = 5,
        Consultants = 6,
        GoldMedals = 7,
        Loans = 8,
        Renovate = 9,
        Mods = 10,
        CountEachTemplate = 11,
        CountTagged = 12,
        SpecialWallpaper = 13,
        SpecialTutorials = 14,
        SpecialAda = 15,
        HotelCheckin = 16,
        HotelCheckout = 17,
        HotelEvent = 18
    }
}
