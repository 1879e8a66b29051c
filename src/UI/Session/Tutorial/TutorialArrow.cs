/*
 * Sets up a directional tutorial arrow as a prefab under a given parent. A TutorialArrowAnimator
 * is attached that bobs the arrow from its offset along the direction's movement. The arrow can
 * follow a world position or be moved to the root canvas while keeping its place on screen.
 */
using Game.Services;
using Game.Util;
using UnityEngine;
using Game.Session.Board;
using System;

namespace Game.UI.Session.Tutorial
{
    public partial class TutorialArrow
    {
        public enum Type
        {
            Right,
            Left,
            Down,
            Up
        }

        /// <summary>
        /// The arrow direction, stored here and used to pick the prefab and movement in Initialize.
        /// </summary>
        public TutorialArrow.Type _type;
        public GameObject go { get; private set; }
        public Vector2 _offset;
        
        public TutorialArrow(TutorialArrow.Type type, Vector2 offset)
        {
            _type = type;
            _offset = offset;
        }
        
        public void Initialize(GameObject parent, bool reparentToCanvas, Func<WorldPos> anchorGen = null)
        {
            var canvas = UIUtil.FindCanvas().GetComponent<Canvas>();
            float scale = canvas.scaleFactor;

            UIPrefab prefab;
            Vector2 move;
            FindPrefabAndMovement(out prefab, out move);
            go = UIUtil.MakeUIPrefab(prefab, parent);
            
            var animator = go.AddComponent<TutorialArrowAnimator>();
            animator.basepos = _offset;
            animator.movement = move;
            animator.worldAnchorGenerator = anchorGen;
            // Canvas scale only matters when tracking a world anchor, since the screen positions
            // then have to be converted into canvas units.
            animator.scale = anchorGen != null ? scale : 1.0f;
            if (reparentToCanvas)
            {
                ReparentToCanvas(animator);
            }
            // Running one update now places the arrow before it is first drawn.
            animator.Update();
        }

        public void Release()
        {
            GameObject.Destroy(go);
            go = null;
        }

        private void ReparentToCanvas(TutorialArrowAnimator animator)
        {
            go.transform.localPosition = new Vector3(0f, 0f, 0f);
            // Reparenting with worldPositionStays true keeps the arrow where it was on screen.
            go.transform.SetParent(UIUtil.FindCanvas().transform, true);
            go.KlugeGoddamnUnity2017LocalPositionBug();
            var rect = go.GetComponent<RectTransform>();
            var anchoranchor = rect.anchoredPosition;
            // The anchored position after reparenting is folded into basepos so the animator keeps
            // the arrow where it landed, plus its offset.
            animator.basepos += anchoranchor;
        }
    }
}
