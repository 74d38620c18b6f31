using UnityEngine;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// A view of one value: the target component's property shows the value at path.
    /// </summary>
    [Binder]
    public class PropertyBinder : MonoBehaviour
    {
        public string path;
        public Component target;
        public string targetProperty;

        private Binding binding;
        private IDataContext dataContext;

        private void Start()
        {
            binding = new Binding(path, target, targetProperty, Binding.BindingMode.OneWay);
            BindingUtility.AddBinding(binding, transform, out dataContext);
        }

        private void OnDestroy()
        {
            BindingUtility.RemoveBinding(binding, dataContext);
        }
    }
}
