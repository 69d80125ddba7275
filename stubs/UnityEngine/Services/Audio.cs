// Stand-in for the Unity engine: AudioClip and AudioSource. There is no sound here: a clip only
// keeps its name and length, and playing it does nothing.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private float m_Length;

        private AudioClip()
        {
        }

        public float length
        {
            get { return m_Length; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
        }
    }
}
