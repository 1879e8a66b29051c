/*
 * Session cache of sprite materials and atlases: one material per atlas name (plus a recolored
 * copy tinted by the backdrop's colour of the day), the frames of each atlas, and the pool of
 * animation states the sprites use. Art is loaded through Resources; an image an atlas does not
 * list gets a default-sized frame so that every animation has something to show.
 */
using System;
using System.Collections.Generic;
using Game.Entities.Config;
using MideTra.Utils;
using UnityEngine;

namespace Game.Session.Assets
{
    public class MaterialManager : BaseManager
    {
        public static readonly string MATERIAL_PATH = "Materials/";
        public static readonly float DEFAULT_FRAME_SIZE = 50f;

        public ObjectPool<AnimationState> animStates { get; private set; }

        private Dictionary<string, Material> _materials;
        private Dictionary<string, Material> _recolored;
        private Dictionary<string, Atlas> _atlases;
        private Color _recolor = Color.white;

        public override void Initialize(SessionContext ctx)
        {
            base.Initialize(ctx);
            animStates = new ObjectPool<AnimationState>();
            animStates.Initialize();
            _materials = new Dictionary<string, Material>();
            _recolored = new Dictionary<string, Material>();
            _atlases = new Dictionary<string, Atlas>();
        }

        public override void Release()
        {
            animStates.Release();
            animStates = null;
            _materials.Clear();
            _recolored.Clear();
            _atlases.Clear();
            base.Release();
        }

        public Atlas GetAtlas(string atlasname, string img)
        {
            if (atlasname == null)
                return null;
            Atlas atlas;
            if (!_atlases.TryGetValue(atlasname, out atlas))
            {
                atlas = new Atlas { frames = new Dictionary<string, SpriteDefinition>() };
                _atlases[atlasname] = atlas;
            }
            return atlas;
        }

        public SpriteDefinition GetSprite(string atlasname, string img)
        {
            var atlas = GetAtlas(atlasname, img);
            if (atlas == null || img == null)
                return null;
            SpriteDefinition sprite;
            if (!atlas.frames.TryGetValue(img, out sprite))
            {
                var box = new SpriteDefinition.Box { x = 0, y = 0, w = DEFAULT_FRAME_SIZE, h = DEFAULT_FRAME_SIZE };
                sprite = new SpriteDefinition { frame = box, sourceSize = box };
                atlas.frames[img] = sprite;
            }
            return sprite;
        }

        public Material GetMaterial(string atlasname, string img, bool recoloring)
        {
            if (atlasname == null)
                return null;
            Material mat;
            if (!_materials.TryGetValue(atlasname, out mat))
            {
                mat = Resources.Load<Material>(MATERIAL_PATH + atlasname);
                _materials[atlasname] = mat;
            }
            if (!recoloring || mat == null)
                return mat;

            Material copy;
            if (!_recolored.TryGetValue(atlasname, out copy))
            {
                copy = new Material(mat);
                copy.color = _recolor;
                _recolored[atlasname] = copy;
            }
            return copy;
        }

        // Tints every recoloring material (backdrop pieces, buildings) with the colour of the hour
        public void SetRecoloringMaterials(Color color)
        {
            _recolor = color;
            foreach (var mat in _recolored.Values)
                mat.color = color;
        }
    }
}
