using System;

namespace Game.UI.Core
{
    /// <summary> 带资源路径的Attribute </summary>
    public interface IPathAttribute
    {
        string path { get; }
    }

    public static class UIAttributeTools
    {
        /// <summary>
        /// The path of the T attribute declared on the type itself, or null when it has none.
        /// </summary>
        public static string GetResourcePathFromAttribute<T>(Type type) where T : Attribute, IPathAttribute
        {
            if (type != null)
            {
                var attribute = Attribute.GetCustomAttribute(type, typeof(T), false) as T;
                if (attribute != null)
                {
                    return attribute.path;
                }
            }
            return null;
        }
    }
}
