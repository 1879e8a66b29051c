/*
 * Plays a voice clip for a character, chosen from six lists by age, gender and mood. Start caches
 * the AudioSource and shuffles every list once with a fixed seed. PlayCharacterFX then indexes the
 * chosen list by character id, so an id keeps the same clip across runs.
 */
using System.Collections.Generic;
using UnityEngine;
using MideTra.Math;

namespace Assets.Code.Music
{
    public class CharacterEffects : MonoBehaviour
    {
        public List<AudioClip> ChildClick;
        public List<AudioClip> ChildUnhappy;
        public List<AudioClip> FemaleClick;
        public List<AudioClip> FemaleUnhappy;
        public List<AudioClip> MaleClick;
        public List<AudioClip> MaleUnhappy;

        private AudioSource _source;

        private void Start()
        {
            _source = GetComponent<AudioSource>();

            // Randomize order of the characters based on some deterministic key so each
            // character gets the same clip across all instances
            IRandom rander = new Xorshift();
            rander.Init(1u);
            rander.Shuffle(ChildClick);
            rander.Shuffle(ChildUnhappy);
            rander.Shuffle(FemaleClick);
            rander.Shuffle(FemaleUnhappy);
            rander.Shuffle(MaleClick);
            rander.Shuffle(MaleUnhappy);
        }

        internal void PlayCharacterFX(bool male, bool child, bool happy, int id)
        {
            List<AudioClip> clips;
            if (happy)
            {
                clips = child ? ChildClick : male ? MaleClick : FemaleClick;
            }
            else
            {
                clips = child ? ChildUnhappy : male ? MaleUnhappy : FemaleUnhappy;
            }

            if (clips == null || clips.Count == 0)
            {
                Logger.Warning($"Invalid character fx for params M{male} C{child} H{happy} I{id}");
                return;
            }
            // For example, id 7 with 3 clips gives index 1. The id must be non-negative because C#
            // % keeps the sign of the dividend.
            int idx = id % clips.Count; // Consistent clip per character id
            var clip = clips[idx];
            _source.PlayOneShot(clip);
        }
    }
}
