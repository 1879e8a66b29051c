/*
 * Lists info dialog definitions, each pairing selection modes with the modules that fill an
 * InfoConfig through ApplyToInfoConfig.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Services.Settings
{
	// settings

	public class InfoDialogSettings
	{
		public List<InfoDialogDefinition> definitions;
	}

	public class InfoDialogDefinition
	{
		public List<Session.Entities.Config.SelectionMode> units;
		public List<InfoModule> modules;
	}

	public abstract class InfoModule
	{
		public abstract void ApplyToInfoConfig(InfoConfig config);
	}

}
