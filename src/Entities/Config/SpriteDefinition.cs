/*
 * One frame entry of an atlas file: where the image sits in the texture (frame) and its
 * untrimmed size.
 */
namespace Game.Entities.Config
{
	public class SpriteDefinition
	{
		public class Box
		{
			public float x;
			public float y;
			public float w;
			public float h;
		}

		public Box frame = new Box();
		public Box sourceSize;
		public bool rotated;
		public bool trimmed;
	}
}
