/*
 * Extension methods that force an immediate rect transform update on a GameObject or a
 * RectTransform; both do nothing when there is no RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Util
{
    public static class UnityKluges
    {
        // Forces the rect transform to update, working around a Unity 2017 local position bug.
        public static void KlugeGoddamnUnity2017LocalPositionBug(this GameObject go)
        {
            RectTransform rect = go.GetComponent<RectTransform>();
            if (rect != null)
            {
                rect.ForceUpdateRectTransforms();
            }
        }

        /// <summary>
        /// Same as the GameObject form, for callers already holding the RectTransform; a null one
        /// is ignored.
        /// </summary>
        public static void KlugeGoddamnUnity2017LocalPositionBug(this RectTransform rect)
        {
            if (rect != null)
            {
                rect.ForceUpdateRectTransforms();
            }
        }
    }
}
