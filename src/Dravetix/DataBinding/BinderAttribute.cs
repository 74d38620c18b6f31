using System;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// Marks a component that binds a view to a data context.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BinderAttribute : Attribute
    {
    }
}
