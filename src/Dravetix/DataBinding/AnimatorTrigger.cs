using System;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// A trigger a view model fires for its view's animator; SetEvent tells the bound view.
    /// </summary>
    public class AnimatorTrigger
    {
        public event Action SetEvent;

        public bool IsSet { get; private set; }

        public void SetTrigger()
        {
            IsSet = true;

            if (SetEvent != null)
                SetEvent();
        }

        public void ResetTrigger()
        {
            IsSet = false;
        }
    }
}
