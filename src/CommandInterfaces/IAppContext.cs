namespace CommandInterfaces
{
    /// <summary>
    /// The host program's context that a command runs in.
    /// </summary>
    public interface IAppContext
    {
        /// <summary>
        /// The host's security service, an INorleriaSecurity when there is one.
        /// </summary>
        object SecurityHelper { get; }
    }
}
