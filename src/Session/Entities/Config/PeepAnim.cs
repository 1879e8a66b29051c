/*
 * Animation states for a peep: standing, walking, stairs, escalator and delivery poses, mostly in
 * R and L pairs, plus working, eating and mood cues. Values are implicit, so the order of members
 * fixes each number.
 */
namespace Game.Session.Entities.Config
{
    public enum PeepAnim
    {
        PeepDefault,
        PeepStandR,
        PeepStandL,
        PeepWalkR,
        PeepWalkL,
        PeepEat,
        PeepWorkR,
        PeepWorkL,
        PeepWorkF,
        PeepUnhappy,
        PeepWarning,
        PeepDoTask,
        PeepShop,
        PeepWorkB,
        PeepStairsR,
        PeepStairsL,
        PeepDeliverR,
        PeepDeliverL,
        PeepDeliverStairsR,
        PeepDeliverStairsL,
        PeepEscalatorR,
        PeepEscalatorL,
        PeepDeliverB,
    }
}
