/*
 * Thoughts a peep can have, coded so the sign separates good from bad and the tens band gives the
 * tier named in the group comments. The 10s carry small rewards and the 50s large ones, while -10s
 * through -30s carry rising penalties. Every value is explicit, so a new thought needs a number
 * that is not yet used, or it will equal an existing one.
 */
namespace Game.Session.Entities.Data
{
    public enum PeepThought
    {
        Noop = 0,

        /// <summary>
        /// GoingToWork and GoingHome are positive but sit below the reward bands, which start at
        /// 10.
        /// </summary>
        GoingToWork = 1,
        GoingHome = 2,

        // Bounds of the good and bad bands, on unused numbers so each value keeps one name:
        // thoughts >= Pos_Thought are good, thoughts <= Neg_Thought are bad, the rest neutral.
        Pos_Thought = 9,
        Neg_Thought = -9,

        // Good Thoughts (min reward)
        FindBreakfastOK = 10,
        FindCoffeeOK = 11,
        FindLunchOK = 12,
        FindDinnerOK = 13,
        FindBarOK = 14,
        FindVendingOK = 15,
        VisitRetailOK = 16,
        VisitCasinoOK = 17,

        // Good Thoughts (max reward)
        TrafficMapOK = 50,
        FloorMapOK = 51,
        ElevatorMapOK = 52,
        NoiseMapOK = 53,
        SmellMapOK = 54,
        AestheticsMapOK = 55,

        // Bad Thoughts (min penalty)
        FindBreakfastFail = -10,
        FindCoffeeFail = -11,
        FindLunchFail = -12,
        FindDinnerFail = -13,
        FindBarFail = -14,
        FoodTimeout = -15,
        VisitRetailFail = -16,
        VisitCasinoFail = -17,

        // Bad Thoughts (mid penalty)
        PathFailToWork = -20,
        PathFailToPoi = -21,
        PathFailToHome = -22,
        PathFailBroken = -23,

        // Bad Thoughts (major penalty)
        TooManyStairs = -30,
        TooManyEscalators = -31,
        TooMuchGrime = -32,

        // Experience
        HotelNoCleanRooms = -40,
        HotelRandom = -41,
        HotelOkay = -42,
        HotelRoomMissingPower = -45,
        HotelRoomMissingPhone = -46,
        HotelRoomMissingCable = -47,
        HotelRoomMissingWater = -48,
        HotelRoomMissingGas = -49,
        HotelRoomMissingHVAC = -50,
        HotelFailedServiceHotelRoomService = -55,
        HotelFailedServiceHotelLuggage = -56,
        HotelFailedServiceHotelSpa = -57,

        /// <summary>
        /// The map Fail values run from -60 to -65 rather than mirroring the map OK values at 50 to
        /// 55, because -50 is already HotelRoomMissingHVAC.
        /// </summary>
        TrafficMapFail = -60,
        FloorMapFail = -61,
        ElevatorMapFail = -62,
        NoiseMapFail = -63,
        SmellMapFail = -64,
        AestheticsMapFail = -65,
    }
}
