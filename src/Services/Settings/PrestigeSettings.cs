/*
 * Holds a step-function mapper for population contribution and a penalty decay.
 */
using MideTra.Math;

namespace Game.Services.Settings
{
	public class PrestigeSettings
	{
		public StepFunctionMapper populationcontrib;
		public float penaltydecay;
	}
}
