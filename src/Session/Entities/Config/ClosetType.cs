/*
 * Names the closet kinds. Unknown is 0, so it is the default of an unset field.
 */
using UnityEngine;
using Game.Services;
using Game.Session.Board;
using Game.Session.Entities.Components;

namespace Game.Session.Entities.Config
{
    public enum ClosetType
    {
        Unknown = 0,
        Closet = 1,
        Meter = 2
    }
}
