// Stand-in for Unity's Sprite, Rigidbody, ParticleSystem, Animator and audio: they keep the state
// the game sets and reads; nothing is simulated, played or drawn beyond that.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A picture; missing art is a blank placeholder that has only its name.</summary>
    public class Sprite : Object
    {
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;

        public void WakeUp() { }

        public void AddTorque(Vector3 torque) { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }

        public void Clear() { }
    }

    public class Animator : Behaviour
    {
        internal readonly HashSet<string> triggers = new HashSet<string>();

        public void SetTrigger(string name) { triggers.Add(name); }
    }

    /// <summary>A sound; missing audio is a blank placeholder that has only its name.</summary>
    public class AudioClip : Object
    {
    }

    /// <summary>Plays nothing: it keeps whether it is playing and its settings.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute;
        public bool playOnAwake = true;
        public bool loop;
        public float time;
        public int timeSamples;

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; time = 0f; timeSamples = 0; }

        public void UnPause() { isPlaying = true; }
    }

    public static class AudioListener
    {
        public static bool pause;
    }
}
