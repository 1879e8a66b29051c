/*
 * Holds one public, mutable map from string keys to float values, initialized empty.
 */
using System.Collections.Generic;

namespace Game.Services.Settings
{
	public class TagSettings
	{
		public Dictionary<string, float> all = new Dictionary<string, float>();
	}
}
