/*
 * One vending machine offered in the vending popup: the template it places, its texts and banner
 * image, and the requirements to see it and to buy it.
 */

namespace Game.Services.Settings
{
	public class VendingDefinition : GatedDefinition
	{
		public string template;
		public string locname;
		public string locmouseover;
		public int imageindex;
	}
}
