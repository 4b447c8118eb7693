/*
 * Runs each held sub-command in order with the same mode and context, and reports success only if
 * every one of them succeeded.
 */
using BaseCommandObject;
using CommandInterfaces;
using NorleriaDefines;

namespace BaseCommandExample
{
    /// <summary>
    /// A composite command: running it runs each sub-command in order.
    /// </summary>
    public class MacroCommand : BaseCommandObj
    {
        public MacroCommand()
        {
            m_IsComposite = true;
        }

        public override ICommandInterface CreateNewObject()
        {
            return new MacroCommand();
        }

        protected override bool Execute(RunModes Mode, IAppContext AppContext)
        {
            bool RunOK = true;

            foreach (ICommandInterface Command in this)
            {
                // Run comes before the && so that a failed sub-command does not stop the later
                // ones from running; once RunOK is false it stays false.
                RunOK = Command.Run(Mode, AppContext) && RunOK;
            }

            return RunOK;
        }
    }
}
