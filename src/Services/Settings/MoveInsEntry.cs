/*
 * One kind of tenant that a move-ins definition can advertise for.
 */
namespace Game.Services.Settings
{
	public class MoveInsEntry
	{
		public string id;
		public string locname;
	}
}
