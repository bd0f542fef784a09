// Engine stand-in (not Unity): audio sources, clips and lights as plain state.
namespace UnityEngine
{
    /// The host sets a clip's length.
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
        public Color color = Color.white;
        public Texture cookie;
    }
}
