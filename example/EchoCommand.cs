using System;
using BaseCommandObject;
using CommandInterfaces;
using NorleriaDefines;

namespace BaseCommandExample
{
    /// <summary>
    /// A leaf command: running it writes its Name and Comment to the console.
    /// </summary>
    public class EchoCommand : BaseCommandObj
    {
        public override ICommandInterface CreateNewObject()
        {
            return new EchoCommand();
        }

        protected override bool Execute(RunModes Mode, IAppContext AppContext)
        {
            Console.WriteLine("Running " + Name + ": " + Comment);
            return true;
        }
    }
}
