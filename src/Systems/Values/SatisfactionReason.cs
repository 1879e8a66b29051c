/*
 * Satisfaction reasons, numbered implicitly from ReasonNone at 0 through ReasonRandomEvents at 31.
 */
namespace Game.Systems.Values
{
    public enum SatisfactionReason
    {
        ReasonNone,
        ReasonRent,
        ReasonWorkers,
        ReasonFloorMap,
        ReasonElevatorMap,
        ReasonTrafficMap,
        ReasonPlacementReq,
        ReasonProfitPercent,
        ReasonRegularsVel,
        ReasonNoiseMap,
        ReasonSmellMap,
        ReasonAestheticsMap,

        ReasonUtilsPower,
        ReasonUtilsWater,
        ReasonUtilsGas,
        ReasonUtilsPhone,
        ReasonUtilsCable,
        ReasonUtilsHVAC,
        ReasonGrime,

        ReasonTrashBin,
        ReasonRecyclingBin,

        ReasonEntityCountAtLeast,
        ReasonEntityCountLessThan,
        ReasonEntityCountExactly,

        ReasonCustomerCount,

        ReasonGoldenAge,
        ReasonEconomy,
        ReasonServiceOverloaded,

        ReasonResidents,
        ReasonHotelRating,

        ReasonPrestige,
        ReasonRandomEvents,

        /// <summary>
        /// TOTAL is 32, one past the last reason, so it counts the real members and fits a table
        /// indexed by reason. Inserting a member before it raises TOTAL and shifts every later
        /// number.
        /// </summary>
        TOTAL
    }
}
