/*
 * Names the visual effects available. None is 0 and means no effect.
 */
using UnityEngine;
using Game.Session.Assets;

namespace Game.Session.Entities.Components
{
    public enum VfxType
    {
        None = 0,
        BrokenSmoke = 1,
        BuildFx = 2,
        Sparks = 3
    }
}
