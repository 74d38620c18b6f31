/*
 * Gives the assigned MeshCollider a new, empty Mesh as its shared mesh when the component starts.
 */
using UnityEngine;


public class HoleColliderController : MonoBehaviour {

    public Transform[] pipes;
    public float radiusOfPipe;
    public MeshCollider meshCollider;

    float centerRadius;

    // Use this for initialization
    private void Start () {
        meshCollider.sharedMesh = new Mesh();
    }
}
