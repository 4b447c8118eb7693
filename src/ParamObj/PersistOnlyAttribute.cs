using System;

namespace ParamObj
{
    /// <summary>
    /// Marks a field as one of the object's settings: it is saved, loaded and copied.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class PersistOnlyAttribute : Attribute
    {
    }
}
