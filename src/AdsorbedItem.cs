/*
 * Animates an item when a PlayerController tries to absorb it, using a three-state
 * HierarchicalStateMachine that Start builds and Update ticks each frame. DoAdsorbe compares the
 * killer's item level with itemInfo.eatLevel. A player killer that falls short by no more than
 * hintLessLevel gets a wobble hint, and a killer at or above eatLevel moves the item into
 * DoEatedState. CantEatHintState tilts the item along the three hint curves for
 * cantAdsorbeDuration in unscaled time, then restores the rotation. DoEatedState pulls the item
 * toward the killer on a curved height; on exit it either hands the GameObject to the finish
 * callback or puts the item back where it started.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System;

public class AdsorbedItem : MonoBehaviour, IAdsorbed
{
    public ItemInfo itemInfo;

    [Header("adsorb")]
    public float adsorbedDuration = 0.5f;
    public AnimationCurve adsorbeYCurve;
    public float adsorbeYOffset;

    [Header("hint")]
    public float cantAdsorbeDuration = 1f;
    [Tooltip("between 0 and 1")]
    public AnimationCurve cantAdsorbeXCurve;
    public AnimationCurve cantAdsorbeYCurve;
    public AnimationCurve cantAdsorbeZCurve;
    /// <summary>
    /// How many levels below eatLevel a killer may be and still trigger the hint. With the default
    /// 0 the hint range is empty, because a killer would need to be both below eatLevel and at
    /// least eatLevel.
    /// </summary>
    public int hintLessLevel = 0;
    private HierarchicalStateMachine hsm;

    private PlayerController killer;
    private Action<GameObject> finishEatCallBack;

    public bool enableDebug;

    private void Start()
    {
        // DoAdsorbe and Update both use hsm, so this component's Start must run before either is
        // called.
        hsm = new HierarchicalStateMachine(enableDebug, this.gameObject);
        var states = new System.Collections.Generic.List<IState>
        {
            new NomalState(this, hsm),
            new CantEatHintState(this, hsm),
            new DoEatedState(this, hsm)
        };

        // Starts in NomalState. The other two states are reached only through the ChangeState
        // calls in this class.
        hsm.Init(states, "NomalState");
    }

    private void Update()
    {
        hsm.Update();
    }

    /// <summary>
    /// Returns true only when an eat starts. Example with eatLevel 5 and hintLessLevel 2: a level-3
    /// or level-4 player gets the hint and false; a level-2 killer, or a non-player at level 3 or
    /// 4, gets false with no hint; a level-5 killer starts the eat unless one is already running.
    /// </summary>
    public bool DoAdsorbe(PlayerController killer, Action<GameObject> eatCallBack = null)
    {
        int killerLevel = killer.GetItemLevel();
        if (killerLevel < itemInfo.eatLevel)
        {
            // control eat distance
            if (killerLevel >= itemInfo.eatLevel - hintLessLevel)
            {
                // Returns early while the hint is playing, so repeated calls do not restart it.
                if (hsm.CurrentStateName == "CantEatHintState")
                    return false;

                // show hint for player
                if (!killer.isPlayer)
                    return false;

                hsm.ChangeState("CantEatHintState", true);
            }

            return false;
        }

        // event will be sent multi times
        if (hsm.CurrentStateName == "DoEatedState")
            return false;

        // Stored before the state change because DoEatedState reads killer on every update and
        // runs the callback on exit.
        this.killer = killer;
        this.finishEatCallBack = eatCallBack;
        hsm.ChangeState("DoEatedState", true);
        return true;
    }
    
    [ContextMenu("InitItemRefrence")]
    public void InitItemRefrenceInEditor()
    {
        itemInfo = GetComponent<ItemInfo>();
    }

    /// <summary>
    /// Idle state that adds nothing to the base State.
    /// </summary>
    private class NomalState : State<AdsorbedItem>
    {
        public NomalState(AdsorbedItem owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }
    }

    private class CantEatHintState : State<AdsorbedItem>
    {
        public CantEatHintState(AdsorbedItem owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }
        private float timer;
        private Quaternion preRotation;

        public override void OnEnter()
        {
            base.OnEnter();

            timer = 0;
            // Captured so that each frame offsets from the starting rotation instead of
            // accumulating tilt, and so OnExit can restore it.
            preRotation = owner.transform.rotation;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // Checked before the timer advances, so the frame with t clamped to 1 is drawn before
            // the state leaves.
            if (timer > owner.cantAdsorbeDuration)
            {
                hsm.ChangeState("NomalState", true);
                return;
            }

            // Unscaled time keeps the hint moving even when Time.timeScale is zero or reduced.
            timer += Time.unscaledDeltaTime;

            float t = Mathf.Clamp01(timer / owner.cantAdsorbeDuration);
            // X and Y curve values are scaled by 10 degrees, while Z uses the curve value directly
            // as degrees. Example: an X curve value of 0.5 tilts the item 5 degrees past its
            // starting angle.
            float tiltAroundX = preRotation.eulerAngles.x + owner.cantAdsorbeXCurve.Evaluate(t) * 10;
            float tiltAroundY = preRotation.eulerAngles.y + owner.cantAdsorbeYCurve.Evaluate(t) * 10;
            float tiltAroundZ = preRotation.eulerAngles.z + owner.cantAdsorbeZCurve.Evaluate(t);

            owner.transform.rotation = Quaternion.Euler(new Vector3(tiltAroundX, tiltAroundY, tiltAroundZ));
        }

        public override void OnExit()
        {
            base.OnExit();
            owner.transform.rotation = preRotation;
        }
    }

    private class DoEatedState: State<AdsorbedItem>
    {
        private float timer;

        private float yAxisDelta;

        private float preYAxis;

        private Vector3 prePosation;

        public DoEatedState(AdsorbedItem owner, HierarchicalStateMachine hsm) : base(owner, hsm)
        {
        }

        public override void OnEnter()
        {
            base.OnEnter();

            timer = 0;
            // Example: a start height of 1 with adsorbeYOffset 2 gives a yAxisDelta of 3. The
            // height then becomes 1 + 3 × curve(t), so a curve value of 1 puts the item at 4.
            yAxisDelta = owner.transform.position.y + owner.adsorbeYOffset;
            preYAxis = owner.transform.position.y;
            prePosation = owner.transform.position;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // Past adsorbedDuration the state returns to NomalState, and the exit of this state
            // fires the finish callback.
            if (timer > owner.adsorbedDuration)
                hsm.ChangeState("NomalState", true);

            // killer is null
            if (owner.killer == null)
            {
                // Leaving here still runs OnExit, so a stored callback fires even when the killer
                // has gone.
                hsm.ChangeState("NomalState", true);
                return;
            }

            timer += Time.unscaledDeltaTime;

            float t = Mathf.Clamp01(timer / owner.adsorbedDuration);
            // Lerp starts from the current position each frame rather than the start, so the item
            // closes in faster than t alone suggests.
            var newPosition = Vector3.Lerp(owner.transform.position, owner.killer.transform.position, t);
            float newY = owner.adsorbeYCurve.Evaluate(t);
            // Y is driven only by the curve; the height from Lerp is discarded.
            newPosition.y = preYAxis + yAxisDelta * newY;
            owner.transform.position = newPosition;
        }

        public override void OnExit()
        {
            base.OnExit();

            // reduce item by delete itself
            if (owner.finishEatCallBack != null)
            {
                owner.finishEatCallBack(owner.gameObject);
                owner.finishEatCallBack = null;
            }
            else
            {
                owner.transform.position = prePosation;
            }

            // Cleared so a later eat cannot reuse an old killer.
            owner.killer = null;
        }
    }
}
