// Stand-in for Unity's inspector attributes; they carry no behaviour here.
using System;

namespace UnityEngine
{
    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;
        public ContextMenu(string itemName) { menuItem = itemName; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>The files name this namespace; nothing in it is called.</summary>
    public static class Assert
    {
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>The files name this namespace; nothing in it is called.</summary>
    public interface ISocialPlatform
    {
    }
}
