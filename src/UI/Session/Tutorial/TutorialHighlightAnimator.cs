/*
 * Keeps a tutorial highlight or mask over a board rectangle while the camera pans and zooms: each
 * frame the rectangle's corners are taken to the screen and the object is placed and sized on the
 * canvas to match. Without a world rectangle (masks around a widget) it leaves the object alone.
 */
using Game.Session.Board;
using Game.Util;
using UnityEngine;

namespace Game.UI.Session.Tutorial
{
    public class TutorialHighlightAnimator : MonoBehaviour
    {
        /// <summary>
        /// Bottom-left corner in world units; width and height are in world units divided by the
        /// canvas scale factor (as the highlight and mask constructors store them).
        /// </summary>
        public Rect? worldrect;

        private RectTransform _rect;

        public void Update()
        {
            if (!worldrect.HasValue)
            {
                return;
            }
            if (_rect == null) { _rect = GetComponent<RectTransform>(); }

            float scale = UIUtil.FindCanvas().GetComponent<Canvas>().scaleFactor;
            Rect r = worldrect.Value;
            var bl = new WorldPos(r.x, r.y);
            var ur = new WorldPos(r.x + r.width * scale, r.y + r.height * scale);

            Vector2 from = Game.serv.camera.WorldToScreenPos(bl) / scale;
            Vector2 to = Game.serv.camera.WorldToScreenPos(ur) / scale;
            _rect.anchoredPosition = from;
            _rect.sizeDelta = to - from;
        }
    }
}
