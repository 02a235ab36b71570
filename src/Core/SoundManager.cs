using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Core
{
    /// <summary>
    /// Plays the game's sounds. Each clip is a Resources asset named after its Sound and goes to the
    /// group of the "Mixer" asset named after its Mixer.
    /// </summary>
    public static class SoundManager
    {
        public enum Sound
        {
            VictoryJingle,
            Attack,
            Heal,
            Dodge,
            Fail,
            Die
        }

        public enum Mixer
        {
            Music,
            Sfx
        }

        private static AudioMixer _mixer;
        private static readonly List<AudioSource> _playing = new List<AudioSource>();

        public static void LoadMixer()
        {
            if (_mixer == null)
            {
                _mixer = Resources.Load<AudioMixer>("Mixer");
            }
        }

        public static void PlaySound(Sound sound, Mixer mixer)
        {
            Play(sound, Vector3.zero, mixer);
        }

        /// <summary>
        /// Plays the sound and returns how many seconds it lasts.
        /// </summary>
        public static float PlayAndWait(Sound sound, Vector3 position, Mixer mixer)
        {
            return Play(sound, position, mixer).length;
        }

        public static void StopSound()
        {
            foreach (var source in _playing)
            {
                if (source != null) source.Stop();
            }
            _playing.Clear();
        }

        private static AudioClip Play(Sound sound, Vector3 position, Mixer mixer)
        {
            var clip = Resources.Load<AudioClip>(sound.ToString());
            // A one-shot source of its own, removed once the clip is over.
            var source = new GameObject(sound.ToString()).AddComponent<AudioSource>();
            source.transform.position = position;
            source.outputAudioMixerGroup = _mixer.FindMatchingGroups(mixer.ToString())[0];
            source.PlayOneShot(clip);
            Object.Destroy(source.gameObject, clip.length);
            _playing.RemoveAll(s => s == null);
            _playing.Add(source);
            return clip;
        }
    }
}
