using System.Xml;
using NorleriaDefines;

namespace CommandInterfaces
{
    /// <summary>
    /// A command as the host program and the command tree see it.
    /// </summary>
    public interface ICommandInterface
    {
        string Name { get; set; }

        DataSelectType SelectionType { get; set; }

        /// <summary>
        /// Every descendant, not counting the command itself.
        /// </summary>
        int TotalNumberOfCommands { get; }

        /// <summary>
        /// The command, and any sub-commands, as a COMMAND element of xmlDoc.
        /// </summary>
        XmlElement SaveObject(XmlDocument xmlDoc);

        bool Run(RunModes Mode, IAppContext AppContext);
    }
}
