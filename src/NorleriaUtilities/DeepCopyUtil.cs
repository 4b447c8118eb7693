using System;
using System.Reflection;

namespace NorleriaUtilities
{
    /// <summary>
    /// Copies an object's settings, the same set that XMLUtils saves, onto another object.
    /// </summary>
    public class DeepCopyUtil
    {
        /// <summary>
        /// Copies each setting of Source to Target. A value that is ICloneable is copied through
        /// Clone, so the two objects share no mutable value.
        /// </summary>
        public static void DeepCopyObject(object Source, object Target)
        {
            foreach (MemberInfo Setting in XMLUtils.GetSettings(Source.GetType()))
            {
                object Value = XMLUtils.GetSettingValue(Setting, Source);
                ICloneable CloneableValue = Value as ICloneable;

                if (CloneableValue != null)
                {
                    Value = CloneableValue.Clone();
                }

                XMLUtils.SetSettingValue(Setting, Target, Value);
            }
        }
    }
}
