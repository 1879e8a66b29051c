/*
 * Serializable token kinds Buzz and Favors, listed after a placeholder at zero.
 */
using System;

namespace Game.Session.Sim
{
    [Serializable]
    public enum TokenType
    {
        Unused, // dummy
        Buzz,
        Favors,
    }
}
