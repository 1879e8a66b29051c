/*
 * The services popup of one service type: its text and the service units it offers.
 */
using System.Collections.Generic;

namespace Game.Services.Settings
{
	public class ServicesDefinition
	{
		public ServiceType servicetype = ServiceType.None;
		public string locname;
		public List<ServicesDefinitionDetail> entries = new List<ServicesDefinitionDetail>();
	}
}
