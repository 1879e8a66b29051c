/*
 * Sprite settings of an entity template: its atlas, its named animations (each a list of variants
 * picked at random or by a picker), its layouts (pieces drawn from the layout settings), borders
 * and the colour palette ranges of people.
 */
using System.Collections.Generic;
using MideTra.Math;
using Game.Session.Entities.Config;

namespace Game.Entities.Config
{
	public class SpriteConfig : BaseConfig
	{
		public delegate AnimationEntry SpritePicker(List<AnimationEntry> list);

		public class BorderSize
		{
			public float dx;
			public float dy;
			public float w;
			public float h;
		}

		// palette ranges of people: r, g, b indices and the palette section
		public class ColorRanges
		{
			public RandomRange r;
			public RandomRange g;
			public RandomRange b;
			public int section;
		}

		public string atlas;
		public Dictionary<string, List<AnimationEntry>> animations;
		public List<string> layouts;
		public bool centerx;
		public BordersType borders;
		public BorderSize bordersize;
		public ColorRanges colors;

		public bool hasanimations { get { return animations != null && animations.Count > 0; } }
		public bool haslayouts { get { return layouts != null && layouts.Count > 0; } }

		public bool HasAnimationEntryNamed(string name)
		{
			List<AnimationEntry> list;
			return name != null && animations != null && animations.TryGetValue(name, out list) && list != null && list.Count > 0;
		}

		public AnimationEntry FindRandomAnimationEntry(string name, SpritePicker picker = null)
		{
			List<AnimationEntry> list;
			if (name == null || animations == null || !animations.TryGetValue(name, out list) || list == null || list.Count == 0)
			{
				return null;
			}
			if (list.Count == 1) { return list[0]; }
			if (picker != null) { return picker(list); }
			return list[UnityEngine.Random.Range(0, list.Count)];
		}
	}
}
