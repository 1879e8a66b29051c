/*
 * Names every sound the interface and the game world can play, and pairs each name with a Unity
 * AudioClip. The enum values act as fixed keys. UIEffectClip is a serializable pair, so a list of
 * them can be edited and saved in the Unity inspector. Values sit in numeric blocks with gaps
 * between them, so new members can take unused numbers without shifting existing ones.
 */
using UnityEngine;

namespace Assets.Code.Music
{
    /// <summary>
    /// The explicit numbers matter because Unity stores serialized enum fields by their integer
    /// value. Renumbering a member would silently move any clip already assigned to it.
    /// </summary>
    public enum UIEffectType
    {
        None = 0,
        ButtonClick = 1,
        PanelRollout = 2,
        SpeedPause = 3,
        SpeedUnpause = 4,
        SpeedNormal = 5,
        SpeedHigh = 6,
        Purchase = 7,
        ButtonClickBulldozer = 8,
        ButtonClickRenovate = 9,

        /// <summary>
        /// Each build tool has a Start, four numbered Snap steps and an End on consecutive numbers;
        /// for example, ConstructionStart is 10 and ConstructionEnd is 15.
        /// </summary>
        ConstructionStart = 10,
        ConstructionSnap1 = 11,
        ConstructionSnap2 = 12,
        ConstructionSnap3 = 13,
        ConstructionSnap4 = 14,
        ConstructionEnd = 15,

        AddPowerStart = 20,
        AddPowerSnap1 = 21,
        AddPowerSnap2 = 22,
        AddPowerSnap3 = 23,
        AddPowerSnap4 = 24,
        AddPowerEnd = 25,

        AddPhoneStart = 26,
        AddPhoneSnap1 = 27,
        AddPhoneSnap2 = 28,
        AddPhoneSnap3 = 29,
        AddPhoneSnap4 = 30,
        AddPhoneEnd = 31,

        AddCableStart = 32,
        AddCableSnap1 = 33,
        AddCableSnap2 = 34,
        AddCableSnap3 = 35,
        AddCableSnap4 = 36,
        AddCableEnd = 37,

        AddWaterStart = 38,
        AddWaterSnap1 = 39,
        AddWaterSnap2 = 40,
        AddWaterSnap3 = 41,
        AddWaterSnap4 = 42,
        AddWaterEnd = 43,

        AddGasStart = 44,
        AddGasSnap1 = 45,
        AddGasSnap2 = 46,
        AddGasSnap3 = 47,
        AddGasSnap4 = 48,
        AddGasEnd = 49,

        BulldozerStart = 50,
        BulldozerSnap1 = 51,
        BulldozerSnap2 = 52,
        BulldozerSnap3 = 53,
        BulldozerSnap4 = 54,
        BulldozerEnd = 55,

        DialogOpen = 60,
        DialogClose = 61,
        CantBuildHere = 62,
        MoveOut = 63,
        GetPaid = 64,

        DestroyDeleteMajor1 = 70,
        DestroyDeleteMajor2 = 71,
        DestroyDeleteMajor3 = 72,
        DestroyDeleteMinor1 = 73,
        DestroyDeleteMinor2 = 74,
        DestroyDeleteMinor3 = 75,

        AdaOpen = 100,
        AdaPrint = 101,
        ContractSigned = 105,
        ContractComplete = 106,
        MediaCampaignStarted = 107,
        ConsultantUpgradeGained = 108,

        // Unit Clicks
        UnitClickClosetGeneric = 144, UnitClickClosetPower = 145, UnitClickClosetPhone = 146,
        /// <summary>
        /// Closet clicks run from 144 to 149: generic first, then power, phone, cable, water and
        /// gas, the same utility order as the Add blocks above.
        /// </summary>
        UnitClickClosetCable = 147, UnitClickClosetWater = 148, UnitClickClosetGas = 149,
        UnitClickOffice1 = 150, UnitClickOffice2 = 151,
        UnitClickResidence1 = 155, UnitClickResidence2 = 156,
        UnitClickRetail1 = 160, UnitClickRetail2 = 161,
        UnitClickRestaurant1 = 165, UnitClickRestaurant2 = 166,
        UnitClickService1 = 170, UnitClickService2 = 171,
        UnitClickArt = 175, UnitClickGarbage = 176, UnitClickLoadingDock = 177,
        UnitClickTrainStation = 178, UnitClickElevator = 179,

        /// <summary>
        /// HVAC breaks the pattern with five Snap steps, so its End is 206, six above its Start
        /// rather than five.
        /// </summary>
        AddHVACStart = 200,
        AddHVACSnap1 = 201,
        AddHVACSnap2 = 202,
        AddHVACSnap3 = 203,
        AddHVACSnap4 = 204,
        AddHVACSnap5 = 205,
        AddHVACEnd = 206,

        UnitClickCasino = 210,
        UnitClickConference = 211,
        UnitClickEntertainment = 212,
        UnitClickMovieTheater = 213,
        UnitClickServiceElevator = 214,

        UnitClickHotel1 = 220,
        UnitClickHotel2 = 221,
        UnitClickFrontDesk1 = 225,
        UnitClickFrontDesk2 = 226,

        BookBusinessEvent  = 230,
        BookMusicEvent = 231,
        EventReminder = 232,
        EventStartingNow = 233,

        SomethingIsWrong = 234,
        MovingConfirm = 235
    }

    /// <summary>
    /// A default value has fx set to None and a null clip.
    /// </summary>
    [System.Serializable]
    public struct UIEffectClip
    {
        public UIEffectType fx;
        public AudioClip clip;
    }
}
