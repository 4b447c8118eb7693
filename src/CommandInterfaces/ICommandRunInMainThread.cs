namespace CommandInterfaces
{
    /// <summary>
    /// A command with work that must run on the UI thread, see BaseCommandObj.RunInMainThread.
    /// </summary>
    public interface ICommandRunInMainThread
    {
        void MainThreadRun(object Runtime);
    }
}
