namespace CommandInterfaces
{
    /// <summary>
    /// Hands a command's output to the UI.
    /// </summary>
    public delegate bool UpdateOutputHandler(ICommandInterface Command, object Runtime);

    /// <summary>
    /// Runs a command's main-thread work on the UI thread.
    /// </summary>
    public delegate void RunInMainThreadHandler(ICommandInterface Command, object Runtime);
}
