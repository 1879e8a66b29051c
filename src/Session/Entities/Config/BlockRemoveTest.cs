/*
 * Names when a block may be removed: always, never, or in the Elevator case.
 */
using UnityEngine;
using Game.Session.Board;
using Game.Services;
using Game.Session.Entities.Config;

namespace Game.Session.Entities.Config
{
    public enum BlockRemoveTest
    {
        Always = 0,
        Elevator = 1,
        Never = 2,
    }
}
