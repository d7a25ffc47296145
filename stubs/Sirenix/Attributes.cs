// Stand-in for Sirenix.OdinInspector: inspector attributes only, with no effect at run time.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ShowIfAttribute : Attribute
    {
        /// <summary>
        /// The condition and other arguments are dropped here; Odin's attribute stores them for the
        /// inspector.
        /// </summary>
        public ShowIfAttribute(string condition) { }
        public ShowIfAttribute(string condition, object optionalValue, bool animate) { }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute { }
}
