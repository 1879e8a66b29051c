/*
 * Declares a MonoBehaviour component with no fields or methods of its own.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace Game.UI.MouseOvers
{
    public class MouseOverDialogRaycastFilter : MonoBehaviour
    {
        
    }
}
