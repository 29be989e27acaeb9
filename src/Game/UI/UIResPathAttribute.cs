/*
 * Tags a class, at most once and not inherited by subclasses, with a resource path string exposed
 * as a settable path.
 */
using System;

using Game.UI.Core;

namespace Game.UI
{

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class UIResPathAttribute : Attribute, IPathAttribute
    {
        public UIResPathAttribute(string resourcePath)
        {
            path = resourcePath;
        }

        public string path { get; set; }
    }
}
