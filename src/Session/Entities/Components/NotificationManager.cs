/*
 * Names the notifications a unit can raise, and pairs a shown notification object with its
 * definition.
 */
using UnityEngine;
using Game.Session.Board;
using Game.Services.Settings;

namespace Game.Session.Entities.Components
{
    /// <summary>
    /// Values are grouped in blocks: move-ins from 5 to 9, problems from 10 to 12, shortages from
    /// 20 to 25 and missing connections from 30 to 35.
    /// </summary>
    public enum NotifType
    {
        None = 0,
        MoveInOffice = 5,
        MoveInRetail = 6,
        MoveInRestaurant = 7,
        MoveInApartment = 8,
        MoveInPending = 9,
        UnitUpset = 10,
        TrashProblem = 11,
        ServiceOverloaded = 12,
        NotEnoughPower = 20,
        NotEnoughPhone = 21,
        NotEnoughCable = 22,
        NotEnoughWater = 23,
        NotEnoughGas = 24,
        NotEnoughHVAC = 25,
        NeedConnPower = 30,
        NeedConnPhone = 31,
        NeedConnCable = 32,
        NeedConnWater = 33,
        NeedConnGas = 34,
        NeedConnHVAC = 35,
        MoveInHotelRoom = 40,
        /// <summary>
        /// TOTAL takes the next value after MoveInHotelRoom, which is 41. It is one past the
        /// largest value, not a count of the members.
        /// </summary>
        TOTAL,
    }

    /// <summary>
    /// In a default NotifState, go is null.
    /// </summary>
    public struct NotifState
    {
        public GameObject go;
        public NotifDefinition def;
    }
}
