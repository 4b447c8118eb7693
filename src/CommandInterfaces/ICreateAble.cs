namespace CommandInterfaces
{
    /// <summary>
    /// A plug-in that makes new instances of itself.
    /// </summary>
    public interface ICreateAble
    {
        object Clone();
    }
}
