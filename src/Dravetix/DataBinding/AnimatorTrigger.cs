using System;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// A trigger a view model fires for its view's animator; SetEvent tells the bound view at once,
    /// so nothing stays set for ResetTrigger to clear.
    /// </summary>
    public class AnimatorTrigger
    {
        public event Action SetEvent;

        public void SetTrigger()
        {
            if (SetEvent != null)
                SetEvent();
        }

        public void ResetTrigger()
        {
        }
    }
}
