namespace ParamObj
{
    /// <summary>
    /// Base of every object whose settings are persisted and copied by reflection, see
    /// PersistOnlyAttribute and AccessOnlyAttribute.
    /// </summary>
    public abstract class ParamObject
    {
    }
}
