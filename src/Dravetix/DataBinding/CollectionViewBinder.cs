using System.Collections;
using UnityEngine;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// A list view: it makes a collection view over the list at path and hands it to the property
    /// at viewPath, making it anew whenever the list is replaced by another.
    /// </summary>
    public class CollectionViewBinder : MonoBehaviour
    {
        public string path;
        public string viewPath;

        private Binding listBinding;
        private Binding viewBinding;
        private IDataContext dataContext;
        private IEnumerable items;

        public IEnumerable Items
        {
            set
            {
                if (ReferenceEquals(items, value))
                    return;

                items = value;
                View = items == null ? null : new CollectionView(items);
                if (viewBinding != null)
                {
                    viewBinding.UpdateSource();
                }
            }
        }

        public ICollectionView View { get; private set; }

        private void Start()
        {
            viewBinding = new Binding(viewPath, this, "View", Binding.BindingMode.OneWayToSource);
            listBinding = new Binding(path, this, "Items", Binding.BindingMode.OneWay);
            BindingUtility.AddBinding(new System.Collections.Generic.List<IBinding> { viewBinding, listBinding }, transform, out dataContext);
        }

        private void OnDestroy()
        {
            BindingUtility.RemoveBinding(listBinding, dataContext);
            BindingUtility.RemoveBinding(viewBinding, dataContext);
        }
    }
}
