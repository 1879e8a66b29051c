/*
 * Routes UI sound effects to the first sound channel that has a clip for them, and character voice
 * clips to CharacterEffects. Each UIEffects component builds a map from effect type to clip in
 * Start. UIEffectsMixer gathers the UIEffects on its AudioSource objects and asks them in order
 * until one plays the effect. The static lists group numbered variants of the same action.
 */
using System.Collections.Generic;
using System.Linq;
using MideTra.Serializer;
using UnityEngine;
using Game.Session.Entities;
using Game.Session.Entities.Data;
using Game.Util;

using MideTra.Math;

namespace Assets.Code.Music
{
    /// <summary>
    /// Equality and hashing use the enum's integer value, so the clip map keys directly on it.
    /// </summary>
    public class UIEffectTypeComparator : IEqualityComparer<UIEffectType>
    {
        public bool Equals(UIEffectType x, UIEffectType y)
        {
            return x == y;
        }

        public int GetHashCode(UIEffectType t)
        {
            return (int)t;
        }
    }

    public class UIEffects : MonoBehaviour
    {
        public List<UIEffectClip> Clips;

        /// <summary>
        /// Each group lists interchangeable variants: the HVAC group has five, the destroy groups
        /// three, the rest four.
        /// </summary>
        public static readonly List<UIEffectType> CONSTRUCTION_SNAP = new List<UIEffectType>
        {
            UIEffectType.ConstructionSnap1,
            UIEffectType.ConstructionSnap2,
            UIEffectType.ConstructionSnap3,
            UIEffectType.ConstructionSnap4,
        };

        public static readonly List<UIEffectType> BULLDOZER_SNAP = new List<UIEffectType>
        {
            UIEffectType.BulldozerSnap1,
            UIEffectType.BulldozerSnap2,
            UIEffectType.BulldozerSnap3,
            UIEffectType.BulldozerSnap4,
        };

        public static readonly List<UIEffectType> ADDPOWER_SNAP = new List<UIEffectType>
        {
            UIEffectType.AddPowerSnap1,
            UIEffectType.AddPowerSnap2,
            UIEffectType.AddPowerSnap3,
            UIEffectType.AddPowerSnap4,
        };

        public static readonly List<UIEffectType> ADDPHONE_SNAP = new List<UIEffectType>
        {
            UIEffectType.AddPhoneSnap1,
            UIEffectType.AddPhoneSnap2,
            UIEffectType.AddPhoneSnap3,
            UIEffectType.AddPhoneSnap4,
        };

        public static readonly List<UIEffectType> ADDCABLE_SNAP = new List<UIEffectType>
        {
            UIEffectType.AddCableSnap1,
            UIEffectType.AddCableSnap2,
            UIEffectType.AddCableSnap3,
            UIEffectType.AddCableSnap4,
        };

        public static readonly List<UIEffectType> ADDWATER_SNAP = new List<UIEffectType>
        {
            UIEffectType.AddWaterSnap1,
            UIEffectType.AddWaterSnap2,
            UIEffectType.AddWaterSnap3,
            UIEffectType.AddWaterSnap4,
        };

        public static readonly List<UIEffectType> ADDGAS_SNAP = new List<UIEffectType>
        {
            UIEffectType.AddGasSnap1,
            UIEffectType.AddGasSnap2,
            UIEffectType.AddGasSnap3,
            UIEffectType.AddGasSnap4,
        };

        public static readonly List<UIEffectType> ADDHVAC_SNAP = new List<UIEffectType>
        {
            UIEffectType.AddHVACSnap1,
            UIEffectType.AddHVACSnap2,
            UIEffectType.AddHVACSnap3,
            UIEffectType.AddHVACSnap4,
            UIEffectType.AddHVACSnap5,
        };

        public static readonly List<UIEffectType> DESTROY_MAJOR = new List<UIEffectType>
        {
            UIEffectType.DestroyDeleteMajor1,
            UIEffectType.DestroyDeleteMajor2,
            UIEffectType.DestroyDeleteMajor3,
        };

        public static readonly List<UIEffectType> DESTROY_MINOR = new List<UIEffectType>
        {
            UIEffectType.DestroyDeleteMinor1,
            UIEffectType.DestroyDeleteMinor2,
            UIEffectType.DestroyDeleteMinor3,
        };

        private Dictionary<UIEffectType, AudioClip> _clips;
        private AudioSource _source;

        private void Start()
        {
            _source = GetComponent<AudioSource>();
            // PlayFX reads the map built here, so Start must have run first.
            _clips = new Dictionary<UIEffectType, AudioClip>(new UIEffectTypeComparator());
            foreach (UIEffectClip uiClip in Clips)
            {
                // Dictionary.Add throws on a repeated fx, so each effect may appear only once in a
                // component's Clips.
                _clips.Add(uiClip.fx, uiClip.clip);
            }
        }

        internal bool PlayFX(UIEffectType fx)
        {
            // A null clip returns false, which tells the mixer to try the next channel.
            AudioClip clip = _clips.FindOrNull(fx);
            if (clip == null)
            {
                return false;
            }
            _source.PlayOneShot(clip);
            return true;
        }
    }

    public class UIEffectsMixer : MonoBehaviour
    {
        public AudioSource ClickFX;
        public AudioSource EventFX;
        public AudioSource BuildFX;
        public AudioSource UIFX;
        public AudioSource CharacterFX;

        private List<UIEffects> _allUIFX;
        private CharacterEffects _charFX;
        private int _allFXCount;

        private void Start()
        {
            _charFX = CharacterFX.gameObject.GetComponent<CharacterEffects>();

            // TypeUtils collects this component's AudioSource members, drops unassigned ones and
            // takes each GameObject's UIEffects. Every assigned source therefore needs a UIEffects
            // component, and list order sets channel priority.
            _allUIFX = TypeUtils
                .GetMembersByType<AudioSource>(this)
                .Select(member => TypeUtils.GetValue(member, this) as AudioSource)
                .Where(source => source != null)
                .Select(source => source.gameObject.GetComponent<UIEffects>())
                .ToList();
            // The list and its count are fixed here; sources assigned after Start are not
            // consulted.
            _allFXCount = _allUIFX.Count;
        }

        public void PlayUIFX(UIEffectType fx)
        {
            // Only the first channel in the gathered order that holds a clip plays it; if none
            // does, a warning is logged.
            for (int i = 0; i < _allFXCount; ++i)
            {
                if (_allUIFX[i].PlayFX(fx))
                {
                    return;
                }
            }
            Logger.Warning("No AudioClip registered for UI effect: " + fx);
        }

        public void PlayCharacterFX(Entity e, bool happy)
        {
            // Entities without a peep component make no sound.
            if (e.components.peep == null)
            {
                return;
            }

            // Any gender other than M uses the female lists, and the entity id keeps each resident
            // on one clip.
            bool male = e.data.peep.gender == Gender.M;
            bool child = e.config.peep.child;
            int id = e.id;
            _charFX.PlayCharacterFX(male, child, happy, id);
        }
    }
}
