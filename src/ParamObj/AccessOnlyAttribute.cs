using System;

namespace ParamObj
{
    /// <summary>
    /// Marks a public property that only gives access to a field already persisted, so the
    /// property itself is not one of the object's settings.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AccessOnlyAttribute : Attribute
    {
    }
}
