/*
 * Gives views a scope for their bindings. A view finds the nearest IDataContext above its
 * Transform through BindingUtility. The DataContext component binds each binding as it is added
 * and unbinds it as it is removed. When the component is destroyed, it unbinds every binding still
 * listed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// A scope of bindings: the views under this object register theirs here, and they stay bound
    /// while they are registered.
    /// </summary>
    public interface IDataContext
    {
        void AddBinding(IBinding binding);
        void AddBinding(List<IBinding> bindings);
        void RemoveBinding(IBinding binding);
        void RemoveBinding(List<IBinding> bindings);
    }

    /// <summary>
    /// The data context component that a UI root holds.
    /// </summary>
    public class DataContext : MonoBehaviour, IDataContext
    {
        private readonly List<IBinding> bindings = new List<IBinding>();

        public void AddBinding(IBinding binding)
        {
            // The binding is listed before Bind runs, and duplicates are not checked, so adding
            // the same binding twice lists it twice; Binding.Bind itself returns early while
            // already bound.
            bindings.Add(binding);
            binding.Bind();
        }

        public void AddBinding(List<IBinding> list)
        {
            foreach (var binding in list)
            {
                AddBinding(binding);
            }
        }

        public void RemoveBinding(IBinding binding)
        {
            // Only a binding that was listed is unbound, so removing one that was never added, or
            // was already removed, does nothing.
            if (bindings.Remove(binding))
            {
                binding.Unbind();
            }
        }

        public void RemoveBinding(List<IBinding> list)
        {
            foreach (var binding in list)
            {
                RemoveBinding(binding);
            }
        }

        private void OnDestroy()
        {
            foreach (var binding in bindings)
            {
                binding.Unbind();
            }

            bindings.Clear();
        }
    }

    public static class BindingUtility
    {
        /// <summary>
        /// The nearest data context on the object or its parents.
        /// </summary>
        public static IDataContext FindDataContext(Transform transform)
        {
            // Searches this object first and then its parents, so a view under two data contexts
            // uses the closer one.
            return transform.GetComponentInParent<IDataContext>();
        }

        public static void AddBinding(IBinding binding, Transform transform, out IDataContext dataContext)
        {
            AddBinding(new List<IBinding> { binding }, transform, out dataContext);
        }

        public static void AddBinding(List<IBinding> bindings, Transform transform, out IDataContext dataContext)
        {
            dataContext = FindDataContext(transform);
            // Without a data context nothing is bound and dataContext stays null, which
            // RemoveBinding then ignores.
            if (dataContext == null)
            {
                Debug.LogError("Failed to find DataContext");
                return;
            }

            dataContext.AddBinding(bindings);
        }

        public static void RemoveBinding(IBinding binding, IDataContext dataContext)
        {
            if (dataContext != null && binding != null)
            {
                dataContext.RemoveBinding(binding);
            }
        }
    }
}
