/*
 * Component holding a mouse-over type, an anchor that defaults to the object itself, and an offset
 * that starts at zero.
 */
using UnityEngine;
using UnityEngine.Events;
using Game.Services;
using Game.Util;


namespace Game.UI.MouseOvers
{
    public class MouseOverTrigger : MonoBehaviour
    {
        public MouseOverType type;

        public MouseOverAnchor anchor = MouseOverAnchor.GameObject;
        public Vector2 anchorOffset = new Vector2(0f, 0f);
    }
}
