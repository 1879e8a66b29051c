/*
 * Lists the outcomes of a spawn request. Success is 0, so an unset result reads as success.
 */
using UnityEngine;

namespace Game.Session.Entities.Components
{
    public enum SpawnRequestResult
    {
        Success = 0,
        NotEnoughCapacity = 1,
        FailedProbabilityTest = 2,
        CurrentlySpawning = 3,
    }
}
