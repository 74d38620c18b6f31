using System;
using System.Collections.Generic;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// Keeps the binding sources by name, so that a binding path can start from a source's name.
    /// </summary>
    public class BindingManager
    {
        private readonly Dictionary<string, object> sources = new Dictionary<string, object>();

        /// <summary>
        /// Raised with a source's name after it is added or removed, so that bindings follow their
        /// sources.
        /// </summary>
        public event Action<string> SourceChanged;

        private BindingManager()
        {
        }

        private void RaiseSourceChanged(string name)
        {
            if (SourceChanged != null)
                SourceChanged(name);
        }

        public void AddSource(object source, string name)
        {
            sources[name] = source;
            RaiseSourceChanged(name);
        }

        public void RemoveSource(object source)
        {
            foreach (var pair in new List<KeyValuePair<string, object>>(sources))
            {
                if (pair.Value == source)
                {
                    sources.Remove(pair.Key);
                    RaiseSourceChanged(pair.Key);
                }
            }
        }

        public object GetSource(string name)
        {
            object source;
            sources.TryGetValue(name, out source);
            return source;
        }

        private class Nested
        {
            static Nested()
            {
            }

            internal static readonly BindingManager instance = new BindingManager();
        }

        public static BindingManager Instance
        {
            get { return Nested.instance; }
        }
    }
}
