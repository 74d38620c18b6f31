/*
 * On Awake, tells the physics engine to skip contacts between the two colliders of every listed
 * pair.
 */
using UnityEngine;

public class CollisionIgnorer : MonoBehaviour
{
    private void Awake()
    {
        foreach (CollisionPair pair in pairs)
        {
            Physics.IgnoreCollision(pair.source, pair.target);
        }
    }

    [System.Serializable]
    public class CollisionPair
    {
        public Collider source;
        public Collider target;
    }

    public CollisionPair[] pairs;
}
