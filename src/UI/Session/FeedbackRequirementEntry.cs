/*
 * Pairs one requirement with a valid flag; the constructor sets both fields.
 */
using Game.Systems.Requirements;

namespace Game.UI.Session
{
	public struct FeedbackRequirementEntry
	{
		public bool valid;

		public IRequirement req;

		public FeedbackRequirementEntry(bool valid, IRequirement req)
		{
			this.req = req;
			this.valid = valid;
		}
	}
}
