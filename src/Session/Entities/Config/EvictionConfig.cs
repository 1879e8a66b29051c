/*
 * Serializable eviction settings made of two smart values: a base fee and a rent percent.
 */
using Game.Systems.Values;
using System;

namespace Game.Session.Entities.Config
{
    [Serializable]
    public struct EvictionConfig
    {
        public SmartValueConfig basefee;
        public SmartValueConfig rentpercent;
    }
}
