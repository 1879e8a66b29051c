/*
 * The cheats section of the Settings file. All off in a normal game; debug keys may switch some on.
 */
namespace Game.Services.Settings
{
	public class CheatSettings
	{
		public bool allowplacementanywhere;
		public bool forcehappy;
		public bool forceinstantbuild;
		public bool forceinstantdestroy;
		public bool ignoreallrequirements;
		public bool ignoremodifiers;
		public UnlimitedModeDef unlimited;
	}
}
