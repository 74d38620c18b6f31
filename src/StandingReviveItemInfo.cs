/*
 * The item component for objects placed by StandingItemRevive. The spawner calls InitInstance
 * after placing the item; it runs the base start logic, sets the child animator's Speed to 0, and
 * applies the locked material when the item is not unlocked. Kill reverses the spawn: it lowers
 * the spawner's count, frees the slot, unregisters from LevelItemManager and returns the object to
 * its pool.
 */
using UnityEngine;

public class StandingReviveItemInfo : ItemInfo, IAnimatedItem, IPooledObject
{
	internal StandingItemRevive standingItemRevive;
    internal int takenIndex;

    Animator standingItemAnimator;

    public Animator CurrentAnimator => standingItemAnimator;

    public IObjectPool Pool { get; set; }

    /// <summary>
    /// Left empty; the base start logic runs from InitInstance instead, once for each placement.
    /// </summary>
    public override void OnStart()
    {
        
    }

    public override void Kill()
    {
        standingItemRevive.FreeItem();
        standingItemRevive.isTakenOver[takenIndex] = false;
        isDead = true;
        LevelItemManager.Instance.UnregisterElement(this);
        Pool.SetFreeObject(gameObject);
    }

    public void InitInstance()
    {
        base.OnStart();
        standingItemAnimator = gameObject.GetComponentInChildren<Animator>();
        if (standingItemAnimator != null)
        {
            standingItemAnimator.SetInteger("Speed", 0);
        }

        if (!unlocked)
        {
            var setLockedMaterial = GetComponent<SetLockedItemMaterial>();
            if (setLockedMaterial)
                setLockedMaterial.SetLockedMaterial(true);
        }
    }
}
