using CommandInterfaces;

namespace BaseCommandExample
{
    /// <summary>
    /// The host's context: this console host has no security service, so every command may run.
    /// </summary>
    public class ConsoleAppContext : IAppContext
    {
        public object SecurityHelper
        {
            get { return null; }
        }
    }
}
