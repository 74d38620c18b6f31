/*
 * Refreshes a HorizontalScrollSnap's layout each time a bound AnimatorTrigger fires. Start finds
 * the snap and, only if it is present, binds the data-context value at path to TriggerValue. The
 * setter moves the SetEvent subscription to each new trigger, and OnDestroy removes the binding.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace Dravetix.DataBinding
{
    [RequireComponent(typeof(HorizontalScrollSnap))]
    public class RefreshScrollSnapLayOutBinder : MonoBehaviour
    {

        public string path;
        HorizontalScrollSnap snap;
        Binding binding;
        IDataContext dataContext;
        AnimatorTrigger triggerValue;

        // 触发器 TriggerValue 值
        public AnimatorTrigger TriggerValue
        {
            set
            {
                // Unsubscribing from the old trigger first stops a replaced trigger from still
                // refreshing this layout.
                if (triggerValue != null)
                {
                    triggerValue.SetEvent -= SetTrigger;
                }
                triggerValue = value;
                if (triggerValue != null)
                {
                    triggerValue.SetEvent += SetTrigger;
                }
            }
        }

        void Start()
        {
            snap = GetComponent<HorizontalScrollSnap>();
            if (snap == null)
            {
                Debug.LogError("Require HorizontalScrollSnap Component", gameObject);
                return;
            }
            CreateBinding();
        }

        void OnDestroy()
        {
            BindingUtility.RemoveBinding(binding, dataContext);
        }

        void CreateBinding()
        {
            binding = new Binding(path, this, "TriggerValue");
            BindingUtility.AddBinding(binding, transform, out dataContext);
        }

        /// <summary>
        /// Runs on the current trigger's SetEvent and relies on Start having found snap.
        /// </summary>
        void SetTrigger()
        {
            snap.RefreshLayOut();

        }
    }
}
