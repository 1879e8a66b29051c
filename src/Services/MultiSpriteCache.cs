/*
 * Keeps a name-to-sprite dictionary that Initialize fills from every resource path in
 * UIPrefabNames.MULTISPRITES, so UI lookups become dictionary hits instead of resource loads.
 * Sprite names are shared across all sheets: when a later sheet has a sprite with an existing
 * name, a warning is logged and the later sprite replaces the earlier one. Lookups require
 * Initialize to have run, and they cannot work after Release sets the dictionary to null.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Util;

namespace Game.Services
{
    public class MultiSpriteCache
    {
        #region DATA FIELDS
        internal Dictionary<string, Sprite> _sprites;
        #endregion

        #region CONSTRUCT
        public MultiSpriteCache()
        {
        }
        #endregion

        #region BASE SERVICE INTERFACE
        public void Initialize()
        {
            _sprites = new Dictionary<string, Sprite>();
            foreach (var assetpath in UIPrefabNames.MULTISPRITES)
            {
                AddMultiSprite(assetpath);
            }
        }
        public void Release()
        {
            _sprites.Clear();
            _sprites = null;
        }
        public void AddMultiSprite(string path)
        {
            var sprites = Resources.LoadAll<Sprite>(path);
            foreach (var thesprite in sprites)
            {
                if (_sprites.ContainsKey(thesprite.name))
                {
                    Logger.Warning("Duplicate sprite name in multi sprites: " + thesprite.name);
                }
                _sprites[thesprite.name] = thesprite;
            }
        }
        /// <summary>
        /// Look for a cached loaded sprite stored in this service.
        /// During a session, _ALL_ sprites we're ever going to use were loaded. 
        /// This saves us from looking the file's stream everytime.
        /// 
        /// This is the hot path of UI!
        /// </summary>
        /// <param name="name">The simple (file) name of the sprite. .png is ommitted.</param>
        /// <returns></returns>
        public Sprite FindCached(string name)
        {
            return _sprites.FindOrNull(name);
        }
        /// <summary>
        /// Falls back to Resources.Load with name used as the resource path. The loaded sprite is
        /// not added to the cache, so every miss loads it again.
        /// </summary>
        public Sprite FindOrTryResourceLoad(string name)
        {
            Sprite cached = _sprites.FindOrNull(name);
            if (cached != null)
            {
                return cached;
            }
            return Resources.Load<Sprite>(name);
        }
        #endregion
    }
}
