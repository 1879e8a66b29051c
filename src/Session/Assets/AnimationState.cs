/*
 * Playback state of one sprite animation on a renderer: which atlas frame it shows, the frame
 * size, and the current frame of a strip of side-by-side frames advanced at the entry's fps.
 * Pooled by the material manager.
 */
using Game.Entities.Config;
using MideTra.Math;
using MideTra.Utils;
using UnityEngine;

namespace Game.Session.Assets
{
    public class AnimationState : IObjectPoolElement
    {
        public string atlasname { get; private set; }
        public Atlas atlas { get; private set; }
        public AnimationEntry anim { get; private set; }
        public SpriteDefinition spritedef { get; private set; }

        public Renderer renderer { get; private set; }
        public MeshFilter mf { get; private set; }

        public int frame;
        public float timeleft;      // sim seconds until the next frame

        public bool isValid { get { return anim != null && atlas != null && spritedef != null; } }

        private int frames { get { return anim != null && anim.frames > 1 ? anim.frames : 1; } }
        private float frameduration { get { return anim != null && anim.fps > 0f ? 1f / anim.fps : float.PositiveInfinity; } }

        // one frame of the strip, in texture pixels
        public float rawframew { get { return spritedef != null ? spritedef.frame.w / frames : 0f; } }
        public float rawframeh { get { return spritedef != null ? spritedef.frame.h : 0f; } }

        // one frame in world units
        public float scaledframew { get { return rawframew * (atlas != null ? atlas.scale : 1); } }
        public float scaledframeh { get { return rawframeh * (atlas != null ? atlas.scale : 1); } }

        public void SetCaches(Renderer renderer, MeshFilter mf)
        {
            this.renderer = renderer;
            this.mf = mf;
        }

        public void SetState(string atlasname, Atlas atlas, AnimationEntry anim, SpriteDefinition spritedef)
        {
            this.atlasname = atlasname;
            this.atlas = atlas;
            this.anim = anim;
            this.spritedef = spritedef;
            frame = 0;
            timeleft = frameduration;
        }

        // true when the shown frame changed
        public bool AdvanceFrame(float deltaSimSeconds)
        {
            if (!isValid || frames <= 1 || anim.fps <= 0f)
                return false;
            int old = frame;
            timeleft -= deltaSimSeconds;
            while (timeleft <= 0f)
            {
                timeleft += frameduration;
                frame = (frame + 1) % frames;
            }
            return frame != old;
        }

        public void CopyFrameState(AnimationState other)
        {
            frame = other.frame;
            timeleft = other.timeleft;
        }

        public void RandomizeFrame(IRandom rng)
        {
            frame = (int)(rng.GenerateFloat() * frames) % frames;
        }

        public void RandomizeFrameAndTimeLeft(IRandom rng)
        {
            RandomizeFrame(rng);
            if (!float.IsInfinity(frameduration))
                timeleft = rng.GenerateFloat() * frameduration;
        }

        public void Reset()
        {
            atlasname = null;
            atlas = null;
            anim = null;
            spritedef = null;
            renderer = null;
            mf = null;
            frame = 0;
            timeleft = 0f;
        }
    }
}
