/*
 * Each info module stores a reference to itself in the matching slot of an InfoConfig. Applying a
 * definition's modules in turn fills the config, and a later module of the same kind replaces an
 * earlier one.
 */
namespace Game.Services.Settings
{
	public class InfoConfig
	{
		public ModuleNameAndInfo nameAndInfo;
		public ModuleWorkplaceInfo workplaceInfo;
		public ModuleVariableRent variableRent;
		public ModuleHotelRoomInfo hotelRoomInfo;
		public ModuleEpilogue epilogue;
	}

	// name and info

	public class ModuleNameAndInfo : InfoModule
	{
		public bool customname;
		public bool configname;
		public bool configdescription;
		public bool operatingcosts;
		public bool repaircleanbutton;
		public bool satisfaction;
		public bool justsatinfobutton;

		public override void ApplyToInfoConfig(InfoConfig config)
		{
			config.nameAndInfo = this;
		}
	}

	// workplace info

	public class ModuleWorkplaceInfo : InfoModule
	{
		public bool numpeople;
		public bool rent;
		public bool rentdetails;
		public bool workhours;
		public bool cycleworkers;
		public bool cycleresidents;

		public override void ApplyToInfoConfig(InfoConfig config)
		{
			config.workplaceInfo = this;
		}
	}
}
