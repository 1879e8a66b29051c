/*
 * Serializable move-out settings made of two smart values: a threshold and a daily probability.
 */
using Game.Systems.Values;
using System;

namespace Game.Session.Entities.Config
{
    [Serializable]
    public struct MoveOutConfig
    {
        public SmartValueConfig threshold;
        public SmartValueConfig dailyprob;
    }
}
