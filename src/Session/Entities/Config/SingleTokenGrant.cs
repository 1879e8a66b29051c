/*
 * Serializable grant of one token type: an amount, an hour of day, a probability and a per-adult
 * flag.
 */
using Game.Session.Sim;
using System;

namespace Game.Session.Entities.Config
{
    [Serializable]
    public struct SingleTokenGrant
    {
        public TokenType type;
        public int value;
        public int hourofday;
        public float probability;
        public bool peradult;
    }
}
