// Stand-in of Unity's audio (AudioClip, AudioSource) and quality levels (QualitySettings): no
// sound is played and nothing is drawn; they keep what they were asked.
namespace UnityEngine
{
    public partial class AudioClip : Object
    {
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
        }
    }

    public static partial class QualitySettings
    {
        static int level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;
    }
}
