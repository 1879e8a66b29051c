/*
 * Attaches two public values to a game object, a locked flag and a quest definition, with no
 * behaviour of its own.
 */
using Game.Services.Settings;
using Game.Services.Platform;
using Game.UI.Popups;
using Game.Util;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

namespace Game.UI.Session.Quests {
    public class QuestEntryContext : MonoBehaviour {
        public bool locked;
        public QuestDefinition def;
    }
}
