/*
 * Loads prefabs shared by the whole game from Resources once and hands out the loaded copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Services
{
	public class ResourceService : MideTra.Services.IService
	{
		private Dictionary<string, GameObject> _cache;

		public void Initialize()
		{
			_cache = new Dictionary<string, GameObject>();
		}

		public void Release()
		{
			_cache.Clear();
			_cache = null;
		}

		public GameObject GetOrLoadGlobalResource(string path)
		{
			GameObject res;
			if (!_cache.TryGetValue(path, out res) || res == null)
			{
				res = Resources.Load<GameObject>(path);
				if (res == null)
				{
					Logger.Warning("Missing global resource: " + path);
				}
				_cache[path] = res;
			}
			return res;
		}
	}
}
