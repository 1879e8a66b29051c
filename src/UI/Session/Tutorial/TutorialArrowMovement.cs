/*
 * TutorialArrow, continued: which prefab each arrow type uses and the way it bobs (toward where
 * it points).
 */
using Game.Util;
using UnityEngine;

namespace Game.UI.Session.Tutorial
{
    public partial class TutorialArrow
    {
        /// <summary>
        /// Length of the bob offset along each arrow's pointing axis; one shared value makes all
        /// four directions bob the same distance.
        /// </summary>
        private const float BOB_DISTANCE = 20f;

        /// <summary>
        /// Maps _type to its arrow prefab and a bob vector that points the same way as the arrow,
        /// e.g. Down gives (0, -20) and Up gives (0, 20).
        /// </summary>
        private void FindPrefabAndMovement(out UIPrefab prefab, out Vector2 move)
        {
            switch (_type)
            {
                case Type.Left:
                    prefab = UIPrefab.TutorialArrowLeft;
                    move = new Vector2(-BOB_DISTANCE, 0f);
                    break;
                case Type.Down:
                    prefab = UIPrefab.TutorialArrowDown;
                    move = new Vector2(0f, -BOB_DISTANCE);
                    break;
                case Type.Up:
                    prefab = UIPrefab.TutorialArrowUp;
                    move = new Vector2(0f, BOB_DISTANCE);
                    break;
                // Right and any other _type value land here, so an unlisted type still gets the
                // right-pointing prefab and bob.
                default:
                    prefab = UIPrefab.TutorialArrowRight;
                    move = new Vector2(BOB_DISTANCE, 0f);
                    break;
            }
        }
    }
}
