/*
 * Builds a full-screen mask from a prefab with Left, Right, Top and Bottom images, either around a
 * board rectangle given in grid cells or around an existing UI widget. Callers construct it, call
 * Initialize to attach the highlight animator, and call Release to destroy it. Only the board
 * constructor sets worldrect, so widget masks pass null to the animator.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Services;
using Game.Session.Sim;
using Game.Util;
using Game.Session.Entities.Config;
using MideTra.Utils;
using Game.UI.Popups;
using Game.Session;
using Game.Session.Board;
using Game.Session.Input;

namespace Game.UI.Session.Tutorial {
    public class TutorialMask {
        public GameObject go { get; private set; }

        /// <summary>
        /// Nullable: it stays null unless the grid-area constructor ran.
        /// </summary>
        private Rect? worldrect;

        public TutorialMask(GridPos pos, GridPos size) {
            var bl = Game.ctx.board.grid.GridPosToWorldPos(pos);
            var ur = Game.ctx.board.grid.GridPosToWorldPos(pos.Add(size));
            var canvas = UIUtil.FindCanvas().GetComponent<Canvas>();
            // Only the width and height are divided by the canvas scale factor; the corner
            // position bl is stored as the raw world value.
            var width = (ur.x - bl.x) / canvas.scaleFactor;
            var height = (ur.y - bl.y) / canvas.scaleFactor;
            worldrect = new Rect(bl.x, bl.y, width, height);

            go = UIUtil.MakeUIPrefab(UIPrefab.TutorialMask, UIUtil.FindCanvas());
            // First sibling puts the mask behind the canvas's other children.
            go.transform.SetAsFirstSibling();
            // With raycasts off on all four edge images, clicks pass through the whole mask to the
            // board.
            UIUtil.GetUIComp<Image>(go, "Left").raycastTarget = false;
            UIUtil.GetUIComp<Image>(go, "Right").raycastTarget = false;
            UIUtil.GetUIComp<Image>(go, "Top").raycastTarget = false;
            UIUtil.GetUIComp<Image>(go, "Bottom").raycastTarget = false;
        }

        public TutorialMask(GameObject parent) {
            go = UIUtil.MakeUIPrefab(UIPrefab.TutorialMask, parent);
            go.GetComponent<RectTransform>().sizeDelta = parent.GetComponent<RectTransform>().sizeDelta;
            go.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            // worldPositionStays true keeps the size and position copied from the parent while the
            // mask moves under the canvas, and last sibling draws it above everything else.
            go.transform.SetParent(UIUtil.FindCanvas().transform, true);
            go.transform.SetAsLastSibling();
            // Left and Right keep their raycasts here, so they still block clicks.
            UIUtil.GetUIComp<Image>(go, "Top").raycastTarget = false;
            UIUtil.GetUIComp<Image>(go, "Bottom").raycastTarget = false;
        }

        public TutorialMask(GameObject parent, Vector2 offset, Color color) : this(parent) {
            go.GetComponent<RectTransform>().anchoredPosition += offset;
            UIUtil.GetUIComp<Image>(go, "Right").color = color;
            UIUtil.GetUIComp<Image>(go, "Left").color = color;
            UIUtil.GetUIComp<Image>(go, "Top").color = color;
            UIUtil.GetUIComp<Image>(go, "Bottom").color = color;
        }

        public void Initialize() {
            var hla = go.AddComponent<TutorialHighlightAnimator>();
            hla.worldrect = worldrect;
            // Calling Update once at once places the highlight before the next frame.
            hla.Update();
        }

        public void Release() {
            GameObject.Destroy(go);
            go = null;
        }

    } // TutorialMask

} // Game.UI.Session.Tutorial
