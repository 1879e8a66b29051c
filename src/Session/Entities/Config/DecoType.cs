/*
 * Names how a decoration is placed. Both hanging sizes share the block starting at 20.
 */
using UnityEngine;
using Game.Services;
using Game.Session.Board;
using Game.Session.Entities.Config;

namespace Game.Session.Entities.Config
{
    public enum DecoType
    {
        None = 0,
        FloorOnly = 10,
        HangingSmall = 20,
        HangingBig = 21
    }
}
