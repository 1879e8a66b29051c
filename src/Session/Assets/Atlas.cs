/*
 * Holds the shapes that resource configuration entries and atlas JSON files deserialize into. A
 * resource entry names a material, its atlas file, a pack and a random z group; an atlas holds
 * frame definitions, metadata and a scale.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Session.Board;
using Game.Util;
using Game.Entities.Config;
using Game.Session.Entities.Config;
using Game.Entities;
using UnityEngine;
using Game.Services.Platform;

namespace Game.Session.Assets
{
	// This is a model of how resources are configured in settings
	public class ResourceConfig
	{
		public const int NOT_RANDOMIZED = 0;
		public string material;
		public string atlasjson;
		/// <summary>
		/// Defaults to NOT_RANDOMIZED (0), which marks an entry that belongs to no random z group.
		/// </summary>
		public int zrandgroup = NOT_RANDOMIZED;
		public PackID pack;

		// this is where anim scale is store currently.
		public int scale = 1;
	}
	// Model of the contents of atlas JSON files.
	public class Atlas
	{
		public int zrandgroup;
		public Dictionary<string, SpriteDefinition> frames;
		public Hashtable meta = null;
		public int scale = 1;
	}
}
