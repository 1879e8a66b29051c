/*
 * Holds pipe definitions by range type, each with a prefab, offsets, thickness and a
 * location-based build cost.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Session.Board;
using Game.Systems.Values;

namespace Game.Services.Settings
{
	public class InfraPipeDefinition
	{
		public RangeType type;
		public string prefabname;
		public float dx;
		public float dy;
		public float thickness = 1.0f;
		
		public SmartValueLocationBasedConfig buildcost = new SmartValueLocationBasedConfig();
	}
	
	public class InfraSettings
	{
		public string overlayprefab;
		public List<InfraPipeDefinition> pipes = new List<InfraPipeDefinition>();

		/// <summary>
		/// Scans linearly and returns the first pipe whose type matches, or null; with duplicates,
		/// the earlier entry wins.
		/// </summary>
		public InfraPipeDefinition FindPipeDef(RangeType type)
		{
			for (int i = 0, count = pipes.Count; i < count; i++)
			{
				if(pipes[i].type == type)
				{
					return pipes[i];
				}
			}

			return null;
		}
	}
}
