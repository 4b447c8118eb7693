namespace SecurityInterface
{
    /// <summary>
    /// Security service handed in by the host program through IAppContext.SecurityHelper.
    /// </summary>
    public interface INorleriaSecurity
    {
        /// <summary>
        /// Access flags for the command of the given class name; 0 denies, any other value allows.
        /// </summary>
        int AccessCheckByName(string Name);
    }
}
