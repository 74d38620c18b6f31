using UnityEngine;

public class SimpleLODTredMill : MonoBehaviour
{
    Vector3 startPosition;

    // Use this for initialization
    void Start()
    {
        startPosition = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // Once the object is more than 10 units behind the camera along z, it jumps back to where
        // it started.
        if (transform.position.z < Camera.main.transform.position.z - 10)
        {
            transform.position = startPosition;
        }
    }
}
