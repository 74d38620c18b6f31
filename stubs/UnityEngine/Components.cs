// Stand-in for Unity's Sprite, ParticleSystem, Animator, Material and audio: they keep the state
// the game reads; nothing is simulated, animated, played or drawn.
namespace UnityEngine
{
    /// <summary>A picture; missing art is a blank placeholder that has only its name.</summary>
    public class Sprite : Object
    {
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }

        public void Clear() { }
    }

    /// <summary>Plays no animation, so the parameters it is given change nothing.</summary>
    public class Animator : Behaviour
    {
        public bool isInitialized { get { return true; } }

        public void SetTrigger(string name) { }

        public void SetInteger(string name, int value) { }

        public void SetBool(string name, bool value) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }

    /// <summary>The state an animator plays; the stand-in plays none.</summary>
    public struct AnimatorStateInfo
    {
    }

    [System.Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>A curve through its keys, read between two keys by straight lines.</summary>
    [System.Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve() { keys = new Keyframe[0]; }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    var a = keys[i - 1];
                    var b = keys[i];
                    return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    /// <summary>Draws nothing, so the colours it is given change nothing.</summary>
    public class Material : Object
    {
        public void SetColor(string name, Color value) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        public int sortingOrder;
    }

    public class MeshRenderer : Renderer
    {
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
