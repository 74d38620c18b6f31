// Stand-in for Unity's Sprite, Rigidbody, ParticleSystem and Animator: they keep the state the game
// sets and reads; nothing is simulated or drawn beyond that.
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
}
