/*
 * Abstract spawn point: collects positions, tries spawning a pooled prefab, frees items.
 */
using UnityEngine;

public abstract class BaseSpawnUnit: MonoBehaviour
{
    public abstract void FreeItem();

    public abstract bool TrySpawnItem(GameObject prefab, ObjectPool pool, ElementSpawnManager manager);

    public abstract void GetPositions();
}
