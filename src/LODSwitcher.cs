using UnityEngine;

/// <summary>
/// Picks the level of detail of its object from its distance to the main camera: level 0 up to
/// the first of lodDistances, then one level more past each further distance.
/// </summary>
public class LODSwitcher : MonoBehaviour
{
    public float[] lodDistances;

    public int GetLODLevel()
    {
        float distance = Vector3.Distance(transform.position, Camera.main.transform.position);
        int level = 0;
        while (level < lodDistances.Length && distance > lodDistances[level])
        {
            level++;
        }
        return level;
    }
}
