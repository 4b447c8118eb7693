using System;
using System.Collections;
using CommandInterfaces;
using NorleriaDefines;
using ParamObj;
using SecurityInterface;

namespace BaseCommandObject.Tests
{
    /// <summary>
    /// A leaf command as a host's plug-in would write it.
    /// </summary>
    public class TestCommand : BaseCommandObj, ICommandRunInMainThread
    {
        [PersistOnly()]
        protected int m_Repeat = 1;

        /// <summary>
        /// A setting with no text form: copied, never saved.
        /// </summary>
        [PersistOnly()]
        protected ArrayList m_Values = new ArrayList();

        public int Runs = 0;
        public bool ValidContext = true;
        public object MainThreadRuntime = null;

        [AccessOnly()]
        public int Repeat
        {
            get { return m_Repeat; }
            set { m_Repeat = value; }
        }

        [AccessOnly()]
        public ArrayList Values
        {
            get { return m_Values; }
            set { m_Values = value; }
        }

        public override ICommandInterface CreateNewObject()
        {
            return new TestCommand();
        }

        public void MainThreadRun(object Runtime)
        {
            MainThreadRuntime = Runtime;
        }

        protected override bool Execute(RunModes Mode, IAppContext AppContext)
        {
            Runs++;
            return true;
        }

        protected override bool OperationValidForCurrentContext(IAppContext AppContext)
        {
            return ValidContext;
        }
    }

    /// <summary>
    /// A composite command holding sub-commands.
    /// </summary>
    public class MacroCommand : TestCommand
    {
        public MacroCommand()
        {
            m_IsComposite = true;
        }

        public override ICommandInterface CreateNewObject()
        {
            return new MacroCommand();
        }
    }

    /// <summary>
    /// The host's context, with a security helper that answers Flags for every name it is asked.
    /// </summary>
    public class TestContext : IAppContext, INorleriaSecurity
    {
        public int Flags = 1;
        public string AskedName = null;
        public int Checks = 0;

        public object SecurityHelper
        {
            get { return this; }
        }

        public int AccessCheckByName(string Name)
        {
            AskedName = Name;
            Checks++;
            return Flags;
        }
    }

    /// <summary>
    /// The host's result register: it keeps the ID of the last composite declared and hands back
    /// its own Item for that ID.
    /// </summary>
    public class TestResultContext : IResultContext
    {
        public ICommandInterface Item = new TestCommand();
        public Guid CompositeID = Guid.Empty;
        public int SingleDeclarations = 0;

        public bool AddResultComposite(string CategoryID, Guid ResultID, ICommandInterface Composite)
        {
            CompositeID = ResultID;
            return true;
        }

        public bool GetResultItem(string CategoryID, Guid ResultID, ref ICommandInterface Item)
        {
            Item = ResultID == CompositeID ? this.Item : null;
            return Item != null;
        }

        public bool DeclareSingleResult(ref Guid DataID, string Category, string ParameterName)
        {
            SingleDeclarations++;
            DataID = Guid.NewGuid();
            return true;
        }
    }
}
