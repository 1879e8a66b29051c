/*
 * Plays a UI sound when the pointer goes down, passing this object's configured effect category to
 * the shared game audio service.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Code.Music
{
    public class PlayUISound : MonoBehaviour, IPointerDownHandler
    {
        public UIEffectType EffectCategory = UIEffectType.ButtonClick;

        public void OnPointerDown(PointerEventData eventData)
        {
            Game.Game.serv.audio.PlayUISFX(EffectCategory);
        }
    }
}
