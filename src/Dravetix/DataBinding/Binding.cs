using System;
using System.Collections.Generic;
using System.Reflection;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// A binding that a data context binds and unbinds.
    /// </summary>
    public interface IBinding
    {
        void Bind();
        void Unbind();
    }

    /// <summary>
    /// Keeps a target's property in step with a path into a source. The path's first part is the
    /// name a source is registered under in BindingManager, the rest its properties, e.g.
    /// "MainMenuViewModel.PlayerName", and a list's item by its number, e.g.
    /// "SignInViewModel.DailyRewardList.0.GoldFlyDown". The binding follows the source as it is
    /// added and removed and every object along the path as it changes.
    /// </summary>
    public class Binding : IBinding
    {
        public enum BindingMode
        {
            OneWay,
            TwoWay,
            OneWayToSource
        }

        [Flags]
        public enum ControlFlags
        {
            None = 0,
            /// <summary>Sets the source property back to its default value when unbound.</summary>
            ResetSourceValue = 1
        }

        private readonly string sourceName;
        private readonly string[] properties;
        private readonly object target;
        private readonly string targetProperty;
        private readonly BindingMode mode;
        private readonly List<INotifyPropertyChanged> observed = new List<INotifyPropertyChanged>();
        private bool bound;

        public ControlFlags Flags { get; set; }

        public Binding(string path, object target, string targetProperty, BindingMode mode = BindingMode.TwoWay)
        {
            var parts = path.Split('.');
            sourceName = parts[0];
            properties = new string[parts.Length - 1];
            Array.Copy(parts, 1, properties, 0, properties.Length);
            this.target = target;
            this.targetProperty = targetProperty;
            this.mode = mode;
        }

        /// <summary>
        /// Whether the path reaches the object that holds the last property.
        /// </summary>
        public bool IsBound
        {
            get { return Owner() != null; }
        }

        public void Bind()
        {
            if (bound)
                return;

            bound = true;
            BindingManager.Instance.SourceChanged += OnSourceChanged;
            Attach();
        }

        public void Unbind()
        {
            if (!bound)
                return;

            if ((Flags & ControlFlags.ResetSourceValue) != 0)
            {
                var owner = Owner();
                var member = owner == null ? null : Member(owner.GetType(), properties[properties.Length - 1]);
                if (member != null)
                {
                    var type = MemberType(member);
                    SetMember(owner, member, type.IsValueType ? Activator.CreateInstance(type) : null);
                }
            }

            bound = false;
            BindingManager.Instance.SourceChanged -= OnSourceChanged;
            Detach();
        }

        /// <summary>
        /// Copies the source's value to the target.
        /// </summary>
        public void UpdateTarget()
        {
            var owner = Owner();
            if (owner == null)
                return;

            var member = Member(owner.GetType(), properties[properties.Length - 1]);
            if (member == null || !CanRead(member))
                return;

            var targetMember = Member(target.GetType(), targetProperty);
            SetMember(target, targetMember, GetMember(owner, member));
        }

        /// <summary>
        /// Copies the target's value to the source.
        /// </summary>
        public void UpdateSource()
        {
            var owner = Owner();
            if (owner == null)
                return;

            var member = Member(owner.GetType(), properties[properties.Length - 1]);
            var targetMember = Member(target.GetType(), targetProperty);
            if (member == null || !CanRead(targetMember))
                return;

            SetMember(owner, member, GetMember(target, targetMember));
        }

        private void OnSourceChanged(string name)
        {
            if (name == sourceName)
            {
                Reattach();
            }
        }

        private void Reattach()
        {
            Detach();
            Attach();
        }

        private void Attach()
        {
            object current = BindingManager.Instance.GetSource(sourceName);
            for (int i = 0; current != null && i < properties.Length; i++)
            {
                var notify = current as INotifyPropertyChanged;
                if (notify != null)
                {
                    notify.PropertyChanged += OnPropertyChanged;
                    observed.Add(notify);
                }

                if (i == properties.Length - 1)
                    break;

                current = Step(current, properties[i]);
            }

            if (mode == BindingMode.OneWayToSource)
                UpdateSource();
            else
                UpdateTarget();
        }

        private void Detach()
        {
            foreach (var notify in observed)
            {
                notify.PropertyChanged -= OnPropertyChanged;
            }

            observed.Clear();
        }

        private void OnPropertyChanged(object sender, string propertyName)
        {
            int level = observed.IndexOf(sender as INotifyPropertyChanged);
            if (level < 0 || (propertyName != null && propertyName != properties[level]))
                return;

            if (level < properties.Length - 1)
            {
                // An object along the path changed: follow the path again from the source.
                Reattach();
            }
            else if (mode != BindingMode.OneWayToSource)
            {
                UpdateTarget();
            }
        }

        /// <summary>
        /// The object that holds the path's last property, or null while the path is broken.
        /// </summary>
        private object Owner()
        {
            if (!bound || properties.Length == 0)
                return null;

            object current = BindingManager.Instance.GetSource(sourceName);
            for (int i = 0; current != null && i < properties.Length - 1; i++)
            {
                current = Step(current, properties[i]);
            }

            return current;
        }

        /// <summary>
        /// One part of the path: a property or field, or on a list the item at that number.
        /// </summary>
        private static object Step(object current, string name)
        {
            int index;
            var list = current as System.Collections.IList;
            if (list != null && int.TryParse(name, out index))
                return index < list.Count ? list[index] : null;

            var member = Member(current.GetType(), name);
            return member == null ? null : GetMember(current, member);
        }

        private static MemberInfo Member(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
            return (MemberInfo)type.GetProperty(name, flags) ?? type.GetField(name, flags);
        }

        private static Type MemberType(MemberInfo member)
        {
            var property = member as PropertyInfo;
            return property != null ? property.PropertyType : ((FieldInfo)member).FieldType;
        }

        private static bool CanRead(MemberInfo member)
        {
            var property = member as PropertyInfo;
            return property == null || property.CanRead;
        }

        private static object GetMember(object obj, MemberInfo member)
        {
            var property = member as PropertyInfo;
            return property != null ? property.GetValue(obj) : ((FieldInfo)member).GetValue(obj);
        }

        private static void SetMember(object obj, MemberInfo member, object value)
        {
            var property = member as PropertyInfo;
            if (property != null && !property.CanWrite)
                return;

            value = Convert(value, MemberType(member));
            if (property != null)
                property.SetValue(obj, value);
            else
                ((FieldInfo)member).SetValue(obj, value);
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;

            if (type == typeof(string))
                return value.ToString();

            return System.Convert.ChangeType(value, type);
        }
    }
}
