/*
 * Spawns a burst of flying reward icons when a bound boolean event fires true, and reports their
 * arrival back through data binding. Start draws the item count, builds one Binding per configured
 * path and registers them with the nearest data context. The source binding hands this component a
 * UnityEvent<bool>, whose listener is SetTrigger. SetTrigger asks UIItemFlyManager for the
 * destination, spawns staggered UIFlyItem instances under the manager's parent and, on each
 * arrival, PlayAnimation raises FlyDone so the callback path is pushed back to the source.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Dravetix.DataBinding
{
    public class UIFlyItemBinder : MonoBehaviour
    {
        public string sourcePath;
        public string numberPath;
        public string iconNamePath;
        public string targetTypePath;
        public string callbackPath;
        public string powerUpItemNamePath;

        public GameObject prefab;
        public UIItemFlyManager.TargetType targetType; 
        public Vector3 offset;
        public float positionRange;
        public float moveSpeed = 10.0f;
        public float holdSpan;
        public bool enablePopUp;
        public ParticleSystem endFx;

        public int minNumber;
        public int maxNumber;

        /// <summary>
        /// Event supplied through the source binding; held so the listener can be detached when it
        /// is replaced or the component is destroyed.
        /// </summary>
        private UnityEvent<bool> triggerEvent;
        private List<IBinding> bindingList;
        private IDataContext dataContext;
        private List<ViewFlyItem> flyItemList;
        private int number;
        private string iconName;
        private bool flyDone;
        /// <summary>
        /// Kept separately so the FlyDone setter can push its value back to the source; null when
        /// callbackPath is empty.
        /// </summary>
        private Binding flyDoneBinding;
        private string powerUpItemName;

        public string PowerUpItemName
        {
            get { return powerUpItemName; }
            set { powerUpItemName = value; }
        }
        public bool FlyDone
        {
            get { return flyDone; }
            set
            {
                // Pushes only on real changes: SetTrigger resets it to false, the first arrival
                // pushes true, and later arrivals in the same burst are no-ops.
                if (flyDone == value)
                    return;
                flyDone = value;
                if (flyDoneBinding != null)
                {
                    flyDoneBinding.UpdateSource();
                }
            }
        }

        public UIItemFlyManager.TargetType TargetType
        {
            get { return targetType; }
            set { targetType = value; }
        }
        public int Number
        {
            get { return number; }
            set { number = value; }
        }
        public string IconName
        {
            get { return iconName; }
            set { iconName = value; }
        }
        public UnityEvent<bool> TriggerEvent
        {
            set
            {
                // Detach from the previous event first, otherwise a replaced event would keep
                // calling SetTrigger on this component.
                if (triggerEvent != null)
                {
                    triggerEvent.RemoveListener(SetTrigger);
                }

                if (value != null)
                {
                    value.AddListener(SetTrigger);
                }

                triggerEvent = value;
            }
        }

        private void Start()
        {
            // The int overload of Random.Range excludes its upper bound, hence the +1; with
            // minNumber 3 and maxNumber 5 the count is 3, 4 or 5. A Number binding can overwrite
            // it later.
            number = Random.Range(minNumber, maxNumber + 1);
            flyItemList = new List<ViewFlyItem>();
            CreateBinding();
            dataContext = BindingUtility.FindDataContext(transform);

            // Without a context the bindings are never registered, so the trigger event never
            // arrives and no items fly.
            if (dataContext == null)
            {
                Debug.LogError("Failed to find DataContext");
                return;
            }

            dataContext.AddBinding(bindingList);
        }

        private void OnDestroy()
        {
            // Going through the property removes the SetTrigger listener from the bound event.
            TriggerEvent = null;
            if (dataContext != null)
            {
                dataContext.RemoveBinding(bindingList);
            }
        }

        private void CreateBinding()
        {
            bindingList = new List<IBinding>();
            // Always added, since the trigger event is the only entry point for spawning; the
            // other bindings are optional and skipped when their path is empty.
            bindingList.Add(new Binding(sourcePath, this, "TriggerEvent"));
            if (!string.IsNullOrEmpty(numberPath))
            {
                bindingList.Add(new Binding(numberPath, this, "Number"));
            }
            if (!string.IsNullOrEmpty(iconNamePath))
            {
                bindingList.Add(new Binding(iconNamePath, this, "IconName"));
            }
            if (!string.IsNullOrEmpty(targetTypePath))
            {
                bindingList.Add(new Binding(targetTypePath, this, "TargetType"));
            }
            if (!string.IsNullOrEmpty(callbackPath))
            {
                flyDoneBinding = new Binding(callbackPath, this, "FlyDone");
                bindingList.Add(flyDoneBinding);
            }

            if(!string.IsNullOrEmpty(powerUpItemNamePath))
            {
                bindingList.Add(new Binding(powerUpItemNamePath, this, "PowerUpItemName"));
            }
        }

        private void SetTrigger(bool value)
        {
            // Only a true value spawns items; false is ignored.
            if (!value)
                return;
            UIItemFlyManager itemFlyManager = UIItemFlyManager.Instance;
            if (itemFlyManager == null)
                return;
            Transform target = itemFlyManager.GetTarget(targetType, PowerUpItemName);
            if (target == null)
                return;
            // Reset before spawning so each item's arrival can flip it back to true and notify the
            // source once per burst.
            FlyDone = false;
            for (int i = 0, count = number; i < count; i++)
            {
                GameObject flyItem = Instantiate(prefab);
                var parent = itemFlyManager.flyItemParent;
                flyItem.transform.SetParent(parent);
                flyItem.transform.SetAsLastSibling();
                flyItem.transform.localScale = Vector3.one;
                UIFlyItem flyComp = flyItem.GetComponent<UIFlyItem>();
                // Staggers departures by index: with holdSpan 0.1 the fourth item (i = 3) waits an
                // extra 0.3 seconds after its hold.
                flyComp.delayTime = holdSpan * i;
                flyComp.indexOffset = i;
                // Each item starts at a random point within positionRange of this object.
                flyItem.transform.position = transform.position + Random.insideUnitSphere * positionRange;
                Vector3 startPosition = flyItem.transform.position;
                Vector3 endPosition = target.position;
                float distance = (itemFlyManager.GetTarget(targetType,PowerUpItemName).position - flyItem.transform.position).magnitude;
                // Travel time grows with distance but is capped: 20 units at moveSpeed 10 gives 2
                // seconds, clamped to the default maxFlyDuration of 1.
                flyComp.duration = Mathf.Clamp(distance/moveSpeed, 0, UIItemFlyManager.Instance.maxFlyDuration);

                // The same offset shifts both ends of the path. Passing true makes the item spin
                // through a hold phase before flying, and the lambda captures this burst's target
                // for the arrival effects.
                flyComp.StartFlyingFromUI2UI(startPosition + offset, endPosition + offset, () => PlayAnimation(target), true);
                Animator animator = target.GetComponent<Animator>();
                if (animator)
                    animator.SetTrigger("Enable");

                // The icon is set only when an icon path is bound; otherwise the prefab's own
                // sprite stays.
                if (!string.IsNullOrEmpty(iconNamePath))
                {
                    flyComp.SetIcon(IconName);
                }
            }
        }

        /// <summary>
        /// Runs once per arriving item, so audio, the Scale trigger and endFx repeat for every item
        /// in the burst.
        /// </summary>
        private void PlayAnimation(Transform target)
        {
            FlyDone = true;
            UIItemFlyManager.Instance.PlayFlyDoneAudio(target);
            Animator animator = target.GetComponentInChildren<Animator>();
            if (animator)
                animator.SetTrigger("Scale");
            ParticleHelper.PlayFx(endFx);
        }

		/// <summary>
		/// Inspector shortcut that spawns a burst without the bound event.
		/// </summary>
		[ContextMenu("DoFly")]
		public void DoFly()
		{
			SetTrigger(true);
		}
    }
}
