/*
 * Makes a pooled item that walks a looping route of road points and can fall. The spawner must set
 * roadPositions, theNextRoadPointIndex, owner and Pool before calling InitInstance. InitInstance
 * places the item on the previous point facing the next one, makes its colliders triggers and
 * freezes the rigidbody. Falling switches the item to solid physics, and StopFallDown switches it
 * back. Kill returns it to the spawn unit and the pool.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class RevivableItemInfo : ItemInfo, IAnimatedItem, IPooledObject
{
    public float moveSpeed;
    public bool isFaster;
    public bool isCar;
    public Animator humanAnimator;

    /// <summary>
    /// Index of the point being walked toward. It wraps to 0 after the last point.
    /// </summary>
    internal int theNextRoadPointIndex=0;
    internal BaseSpawnUnit owner;
    internal Transform[] roadPositions;
    List<Collider> colliders;

    private float startHeight;
    private bool initAnimator;

    public Animator CurrentAnimator
    {
        get
        {
            return humanAnimator;
        }
    }

    public IObjectPool Pool { get; set; }
    
    /// <summary>
    /// Left empty so the base setup runs only through InitInstance, each time the item is taken
    /// from the pool.
    /// </summary>
    public override void OnStart()
    {
    }

    private void Update()
    {
        Move();

        //**For humanAnimator Speed Performance**//
        if (!initAnimator && humanAnimator != null && humanAnimator.isInitialized)
        {
            humanAnimator.SetInteger("Speed", (isFaster ? 2 : 1));
            initAnimator = true;
        }
    }

    public void InitInstance()
    {
        base.OnStart();

        isRevivable = true;
        transform.LookAt(roadPositions[theNextRoadPointIndex]);
        // With index 0 the item starts on the last point, so it first walks the closing segment
        // from the last point to the first.
        if (theNextRoadPointIndex - 1 < 0)
        {
            transform.position = roadPositions[roadPositions.Length - 1].position;
        }
        else
        {
            transform.position = roadPositions[theNextRoadPointIndex - 1].position;
        }
        if (!unlocked)
        {
            SetLockedItemMaterial _SetLockedItemMaterial = gameObject.GetComponent<SetLockedItemMaterial>();
            if (_SetLockedItemMaterial != null)
            {
                _SetLockedItemMaterial.SetLockedMaterial(true);
            }
        }

        colliders = new List<Collider>();
        GetComponentsInChildren<Collider>(colliders);

        foreach (var item in colliders)
        {
            item.isTrigger = true;
        }

        selfRig.isKinematic = true;
        selfRig.useGravity = false;
        // The height Move eases back toward after the item drifts vertically.
        startHeight = transform.position.y;
    }

    public override void Kill()
    {
        isDead = true;
        LevelItemManager.Instance.UnregisterElement(this);

        //**Attach to this spawn unit, must release at the same time**//
        owner.FreeItem();
        Pool.SetFreeObject(gameObject);
    }

    /// <summary>
    /// Switches to solid, gravity-driven colliders only when the base class accepts the fall.
    /// </summary>
    public override bool StartFallDown(int layer)
    {
        bool result = base.StartFallDown(layer);
        if (result == false)
            return result;

        foreach (var item in colliders)
        {
            item.isTrigger = false;
        }
        selfRig.isKinematic = false;
        selfRig.useGravity = true;
        return result;
    }

    public override void StopFallDown(int layer)
    {
        base.StopFallDown(layer);
        foreach (var item in colliders)
        {
            // Each collider's attached rigidbody is frozen again and gravity is turned off.
            item.attachedRigidbody.isKinematic = true;
            item.attachedRigidbody.useGravity = false;
            item.isTrigger = true;
        }
    }

	#region Support Functions
	/// <summary>
	/// Does nothing while falling. Otherwise it steps toward the next point at its own height by
	/// moveSpeed per second. Within a squared distance of 0.15 (about 0.39 units) it advances to
	/// the following point.
	/// </summary>
	public void Move()
	{
		if(isFalling)
		{
			return;
		}
		Vector3 theNextRoadPoint = roadPositions[theNextRoadPointIndex].position;
        theNextRoadPoint.y = transform.position.y;
        Vector3 dir = theNextRoadPoint - transform.position;
        Vector3 nextPoint = transform.position + Vector3.Normalize(dir) * moveSpeed * Time.deltaTime;
        transform.LookAt(theNextRoadPoint);

        if (dir.sqrMagnitude < 0.15f)
        {
            transform.position = theNextRoadPoint;
            theNextRoadPointIndex++;
            if (theNextRoadPointIndex >= roadPositions.Length)
            {
                theNextRoadPointIndex = 0;
            }
        }
        // Closes a share of the height gap each frame. At 0.02 s per frame that is 20 percent of
        // the gap.
        nextPoint.y = Mathf.Lerp(nextPoint.y, startHeight, Time.deltaTime * 10);
        transform.position = nextPoint;
	}
	#endregion
}
