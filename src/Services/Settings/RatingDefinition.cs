/*
 * A tower rating: scored from the units that carry its tags; reqkey is the text of a requirement
 * on it.
 */
using Game.Systems;

namespace Game.Services.Settings
{
	public class RatingDefinition
	{
		public string id;
		public string reqkey;
		public TagList tags = new TagList();
	}
}
