/*
 * Moves a tutorial arrow back and forth every frame between a base position and that base plus a
 * movement vector. When a world anchor generator is set, the world point's screen position is
 * added to the base and the result is divided by the canvas scale.
 */
using UnityEngine;
using Game.Session.Board;
using System;
using Game.Util;

namespace Game.UI.Session.Tutorial
{
    public class TutorialArrowAnimator : MonoBehaviour
    {
        public float scale = 1.0f;
        public float speed = 2.0f;
        public Func<WorldPos> worldAnchorGenerator = null;
        public Vector2 basepos;
        public Vector2 movement;

        private RectTransform _rect;
        
        public void Update()
        {
            // Fetched lazily because TutorialArrow calls Update directly right after adding the
            // component.
            if (_rect == null) { _rect = GetComponent<RectTransform>(); }
            
            float delta = Mathf.Sin(Time.realtimeSinceStartup * speed);
            // Squaring sin keeps delta in [0,1] with period π/speed, about 1.57 seconds at the
            // default speed of 2.
            delta *= delta;
            if (worldAnchorGenerator == null)
            {
                Vector2 anchoredpos = Vector2.Lerp(basepos, basepos + movement, delta);
                _rect.anchoredPosition = anchoredpos;
            }
            else
            {
                var world = worldAnchorGenerator();
                var anchor = Game.serv.camera.WorldToScreenPos(world);
                Vector2 basepos = this.basepos + anchor;
                Vector2 move = this.movement;
                if (scale != 1.0f)
                {
                    // Dividing by scale turns screen pixels into canvas units: with scale 2,
                    // anchor (400,300) plus basepos (0,50) becomes (200,175).
                    basepos.Scale(new Vector2(1.0f / scale, 1.0f / scale));
                    move.Scale(new Vector2(1.0f / scale, 1.0f / scale));
                }
                Vector2 anchoredpos = Vector2.Lerp(basepos, basepos + move, delta);
                _rect.anchoredPosition = anchoredpos;
            }
        }
    }
}
