/*
 * Turns a grid area into a rectangle and shows a tutorial highlight prefab over it. The prefab
 * goes first on the root canvas and is animated by a TutorialHighlightAnimator given that
 * rectangle.
 */
using UnityEngine;
using Game.Session;
using Game.Util;
using Game.UI.Session;
using Game.Session.Entities;
using Game.Session.Board;

namespace Game.UI.Session.Tutorial
{
    public class TutorialHighlight
    {
        private Rect worldrect;
        public GameObject go { get; private set; }

        public TutorialHighlight(GridPos pos, GridPos size)
        {
            var start = Game.ctx.board.grid.GridPosToWorldPos(pos);
            var end = Game.ctx.board.grid.GridPosToWorldPos(pos.Add(size));
            var canvas = UIUtil.FindCanvas().GetComponent<Canvas>();

            // Width and height are divided by the canvas scale factor: a 200-unit span at scale 2
            // becomes 100; the start corner is kept as is.
            float w = (end.x - start.x) / canvas.scaleFactor;
            float h = (end.y - start.y) / canvas.scaleFactor;
            worldrect = new Rect(start.x, start.y, w, h);
        }

        public void Initialize()
        {
            go = UIUtil.MakeUIPrefab(UIPrefab.TutorialHighlight, UIUtil.FindCanvas());
            // Put first, so all other Tutorial assets get rendered after this
            go.transform.SetAsFirstSibling();
            var highlight = go.AddComponent<TutorialHighlightAnimator>();
            highlight.worldrect = worldrect;
            // An immediate update positions the highlight before it is first drawn.
            highlight.Update();
        }

        public void Release()
        {
            GameObject.Destroy(go);
            go = null;
        }
    }
}
