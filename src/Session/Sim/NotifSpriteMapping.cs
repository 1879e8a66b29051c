using System;
using System.Collections.Generic;
using Game.Session.Entities.Components;
using UnityEngine;

namespace Game.Session.Sim
{

// For mapping various NotifType to a sprite to use for the icon.
public class NotifSpriteMapping : MonoBehaviour
{
    [Serializable]
    public struct NotifSpriteEntry
    {
        public NotifType type;
        public Sprite sprite;
    }

    public List<NotifSpriteEntry> entries = new List<NotifSpriteEntry>();

    public Sprite FindSprite (NotifType type)
    {
        for (int ii = 0; ii < entries.Count; ii++) {
            if (entries[ii].type == type) return entries[ii].sprite;
        }
        return null;
    }
}

} // end ns
