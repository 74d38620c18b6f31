// Part of the stand-in for Unity's physics: a Rigidbody that falls when gravity is on and it is not
// kinematic, and turns by the torque added to it. It does not collide with other bodies.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;

        internal Vector3 velocity = Vector3.zero;
        internal Vector3 angularVelocity = Vector3.zero;
        Vector3 torque = Vector3.zero;

        public void WakeUp() { }

        /// <summary>Applied at the next physics step, as a force over that step, with an inertia of 1 on each axis.</summary>
        public void AddTorque(Vector3 torque) { this.torque += torque; }

        internal void Step(float dt)
        {
            var added = torque;
            torque = Vector3.zero;
            if (isKinematic)
            {
                velocity = angularVelocity = Vector3.zero;
                return;
            }
            if (useGravity) velocity += Physics.gravity * dt;
            angularVelocity += added * dt;
            transform.position += velocity * dt;
            float speed = angularVelocity.magnitude;
            if (speed <= 0f) return;
            var axis = angularVelocity * (1f / speed);
            float half = speed * dt * 0.5f, s = (float)Math.Sin(half);
            transform.rotation = Quaternion.Multiply(new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half)), transform.rotation);
        }
    }
}
