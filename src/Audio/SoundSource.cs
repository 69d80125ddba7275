// Plays the object's sound effects by name: each effect holds one or more clips, and a random one
// of them plays on this object's AudioSource (or on the source given).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Audio
{
    public class SoundSource : MonoBehaviour
    {
        [Serializable]
        public class SoundEffect
        {
            public string name;
            public AudioClip[] clips;
            public float volume = 1f;
        }

        public List<SoundEffect> effects = new List<SoundEffect>();
        public AudioSource audioSource;

        public void PlayEffect(string effectName, AudioSource source = null)
        {
            SoundEffect effect = effects.Find(e => e.name == effectName);
            if (effect == null || effect.clips == null || effect.clips.Length == 0)
            {
                return;
            }
            if (source == null)
            {
                source = audioSource != null ? audioSource : GetComponent<AudioSource>();
            }
            if (source == null)
            {
                return;
            }
            source.PlayOneShot(effect.clips[UnityEngine.Random.Range(0, effect.clips.Length)], effect.volume);
        }
    }
}
