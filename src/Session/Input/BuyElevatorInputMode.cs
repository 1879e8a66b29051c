/*
 * Placement mode for elevators and stairs bought from the build ribbon; placed like any other
 * entity.
 */
using System;

namespace Game.Session.Input
{
    public class BuyElevatorInputMode : BuyEntityInputMode
    {
        public BuyElevatorInputMode(string template, Action<bool> finishCallback = null)
            : base(template, finishCallback)
        {
        }
    }
}
