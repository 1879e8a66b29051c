/*
 * One purchasable pack as the store screens show it: the pack, its kind (content pack, expansion,
 * bundles, special), its texts and the banner sprite name.
 */
using Game.Services.Platform;

namespace Game.Services.Settings
{
	public class IAPDefinition
	{
		public enum Type
		{
			CP,
			CPBundle,
			EP,
			EPBundle,
			Special
		}

		public PackID pack = PackID.None;
		public Type type = Type.CP;
		public string locname;
		public string locshort;
		public string locdesc;
		public string banner;

		public bool IsAnyBundle => type == Type.CPBundle || type == Type.EPBundle;
		public bool IsCPOrCPBundle => type == Type.CP || type == Type.CPBundle;
	}
}
