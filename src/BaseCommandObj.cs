using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Xml;
using System.Threading;
using System.Windows.Forms;
using CommandInterfaces;
using NorleriaDefines;
using ParamObj;
using NorleriaUtilities;
using SecurityInterface;
#region Base command object
namespace BaseCommandObject
{
    /// <summary>
    /// Abstract base for every command. It caches the security decision, holds sub-commands when
    /// composite and exposes them through IList, and hands UI work to the main thread through
    /// events.
    /// </summary>
    public abstract class BaseCommandObj : ParamObject, ICommandInterface, ICreateAble, IList
    {
        #region Protected Members
        [PersistOnly()]
        protected bool m_AreParamsInitialized = false;

        [PersistOnly()]
        protected string m_Name = "";

        [PersistOnly()]
        protected string m_Description = "";

        [PersistOnly()]
        protected string m_Comment = "";

        [PersistOnly()]
        protected bool m_IsEditable = true;

        /// <summary>
        /// Set if this command is one of the composite types such as
        /// Macro, Multi-image display etc.. it contains sub-commands
        /// and can never be a sub command itself.
        /// </summary>
        protected bool m_IsComposite = false;

        [PersistOnly()]
        protected ObjectLogicTypes m_LogicType = ObjectLogicTypes.LOGIC_SEQUENTIAL;

        // GUID used while running or displaying
        [PersistOnly()]
        protected Guid m_UniqueIdentifier = ResultIDFactory.CreateNullGuid();

        /// <summary>
        /// Base classes for types of commands may be added by deriving from BaseComponent (or
        /// IComponentInterface more correctly). If the command created is
        /// a sub-component then this array list will the empty.
        /// </summary>
        protected ArrayList m_SubComponents = new ArrayList();
        /// <summary>
        /// Copied across by CopyMemberVars but not marked PersistOnly like the fields above it.
        /// </summary>
        private bool m_CollapseComposite = false;

        protected bool m_Internal = false;
        #endregion

        #region Private Members
        private Guid m_ResultGuid = ResultIDFactory.CreateNullGuid();

        /// <summary>
        /// Determining Security status like whether a command is allowed to execute
        /// based on the user making the request can be time-consuming. This var
        /// is to ensure it is done only once per instance of the command.
        /// </summary>
        private bool m_SecurityStatusDetermined = false;

        /// <summary>
        /// Defines how selection works.
        /// 
        /// Multiple which is the default says that when an item in the tree is selected
        /// the user may select multiple items, pressing CTRL or whatever is allowed.
        /// 
        /// Single Dependant says that only one item may be selected but caution should be
        /// employed because a sibiling is selected the selection for the composite maybe no
        /// longer values (i.e. all children must be found)
        /// 
        /// Single Independant says that the item must be run individually.
        /// </summary>
        private DataSelectType m_SelectionType = DataSelectType.DATA_SELECTION_INDEPENDANT_SUB_COMPONENT;

        private bool m_WaitForInvoke = true;

        #endregion

        #region Prohibited

        private bool m_AllowedBySecurityServer = true;
        #endregion

        /// <summary>
        /// Constructor, protected because no like to create a base component that does nothing.
        /// </summary>
        protected BaseCommandObj()
        {
        }

        #region Object Creation & Management

        /// <summary>
        /// NewObject must be a BaseCommandObj. For any other implementation the cast gives null and
        /// the first assignment throws a NullReferenceException.
        /// </summary>
        private void CopyMemberVars(ICommandInterface NewObject)
        {
            BaseCommandObj NewComp = NewObject as BaseCommandObj;

            NewComp.m_IsComposite = this.m_IsComposite;
            NewComp.m_ResultGuid = this.m_ResultGuid;
            NewComp.m_AllowedBySecurityServer = this.m_AllowedBySecurityServer;
            NewComp.m_SecurityStatusDetermined = this.m_SecurityStatusDetermined;
            NewComp.CollapseComposite = this.CollapseComposite;
            NewComp.ResultID = this.ResultID;
            NewComp.SelectionType = this.SelectionType;
           
            // Runs after the explicit assignments, so any of those fields that DeepCopyObject also
            // copies ends up with the value it writes.
            DeepCopyUtil.DeepCopyObject(this, NewObject);
        }
        #endregion

        #region Required for Reflection, Do not hide
        #region Properties

        /// <summary>
        /// Name to be used for this object (command or process)
        /// </summary>
        [AccessOnly()]
        public virtual string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// Optional description used when a process is displayed
        /// </summary>
        [AccessOnly()]
        public virtual string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        /// <summary>
        /// Optional comment used similarly to a source command comment
        /// </summary>
        [AccessOnly()]
        public virtual string Comment
        {
            get { return m_Comment; }
            set { m_Comment = value; }
        }
        #endregion

        #region Get the CommandCheck State
        /// <summary>
        /// Get the identifier that indicates any issue or information about command specific settings
        /// that should be presented to the user for approval.
        /// </summary>
        /// <param name="AppContext">
        /// Reference to application and processing context for the command implementation.
        /// </param>
        /// <returns>
        /// CommandCheckStates. Implementation by command instances may be overridden to indicate
        /// any warnings or issues.
        /// </returns>
        public virtual CommandCheckStates GetCommandCheckState(IAppContext AppContext)
        {
            return CommandCheckStates.CHECK_STATE_OK;
        }
        #endregion

        /// <summary>
        /// My parameters objects are when my CreateNewObject has run
        /// </summary>
        [AccessOnly()]
        public bool AreParamsInitialized
        {
            get { return m_AreParamsInitialized; }
            set { m_AreParamsInitialized = value; }
        }

        /// <summary>
        /// GUID identifier property to access the m_UniqueIdentifier member.
        /// </summary>
        public Guid UniqueIdentifier
        {
            get { return m_UniqueIdentifier; }
            set { m_UniqueIdentifier = value; }
        }

        /// <summary>
        /// Passed through to IsEditable property in Execute
        /// </summary>
        [AccessOnly()]
        public bool IsEditable
        {
            get { return m_IsEditable; }
        }

        public virtual bool IsComposite
        {
            get { return m_IsComposite; }
        }

        /// <summary>
        /// Passed through to LogicType property in Execute
        /// </summary>
        [AccessOnly()]
        public ObjectLogicTypes LogicType
        {
            get { return m_LogicType; }
        }
        
        /// <summary>
        /// Counts every descendant but not this command itself, and a leaf gives 0. Example: two
        /// children, one of which has three children of its own, gives 2 + 0 + 3 = 5.
        /// </summary>
        public int TotalNumberOfCommands
        {
            get
            {
                int Total = 0;
                if (m_SubComponents.Count > 0)
                {
                    Total += m_SubComponents.Count;
                    foreach (ICommandInterface Command in m_SubComponents)
                    {
                        Total += Command.TotalNumberOfCommands;
                    }
                }

                return Total;
            }
        }

        /// <summary>
        /// How multiple selection works.
        /// 
        /// Multiple which is the default says that when an item in the tree is selected
        /// the user may select multiple items, pressing CTRL or whatever is allowed.
        /// 
        /// Single Dependant says that only one item may be selected but caution should be
        /// employed because a sibiling is selected the selection for the composite maybe no
        /// longer values (i.e. all children must be found)
        /// 
        /// Single Independant says that the item must be run individually.
        /// </summary>
        public virtual DataSelectType SelectionType
        {
            get { return m_SelectionType; }
            set { m_SelectionType = value; }
        }
        /// <summary>
        /// If we or our children result data the GUID of the result is placed here so that if
        /// the GUI or some other process requests a value indexed by our GUID we can supply the
        /// result, our result or a composite as required.
        /// </summary>
        public Guid ResultID
        {
            get { return m_ResultGuid; }
            set { m_ResultGuid = value; }
        }
        /// <summary>
        /// Set to false to not show this composite as a tree structure
        /// </summary>
        public bool CollapseComposite
        {
            get { return m_CollapseComposite; }
            set { m_CollapseComposite = value; }
        }

        /// <summary>
        /// Internal states that are set if this is part of an ImageCommand process and not to be
        /// displayed for Process selection but checked for and run by the ProcessDispatcher.
        /// </summary>
        public bool Internal
        {
            get { return m_Internal; }
        }
        #endregion

        /// <summary>
        /// To support the Process user interface we need to be able to take snapshots of the process
        /// states, i.e. when a user opens a dialog to select process parameters we copy what they were
        /// such that if they cancel we restore what we had otherwise we want to keep what the user
        /// just set.
        /// </summary>
        /// <param name="Component">
        /// A copy of us to set back to, or the new stuff.
        /// </param>
        /// <remarks>
        /// We don't have to copy the Process GUID as that does not change, and we don't need to
        /// copy the internal/external state as that also does not change once set. Finally the result
        /// GUID is set either at construction or when the process runs, either way the result
        /// simply needs to be passed on. The inhibited console state does not need to be copied as
        /// if we are cancelled from running (by the user) we will not have been run (hence will not
        /// be changed).
        /// </remarks>
        public virtual void CopyInto(ICommandInterface Component)
        {
            // A null target is a no-op, so callers may pass an absent snapshot without checking.
            if (Component == null)
            {
                return;
            }

            CopyMemberVars(Component);
        }

       
        /// <summary>
        /// Copy members from the given command. The base implementation does nothing.
        /// </summary>
        /// <param name="Component"></param>
        /// <remarks>
        /// The original version of this routine performed the GUID copying but this really should be
        /// done in the derived version in order that we don't make a copy or create subcommands/
        /// prematurely.
        /// </remarks>
        public virtual void CopyMembers(ICommandInterface Component)
        {
        }

        #region Loading & Saving Commands
        /// <summary>
        /// Composites write their sub-commands nested under the COMMAND element, and LoadCommand
        /// treats any child COMMAND node as the sign of a composite. Both sides must keep the same
        /// element name.
        /// </summary>
        public virtual XmlElement SaveObject(XmlDocument xmlDoc)
        {
            // If I'm a composite (i.e can have subcomponents) save us
            // ass such otherwise save as a single command
            if (m_IsComposite)
            {
                return XMLUtils.SaveCompositeObject(xmlDoc, this, m_SubComponents, "COMMAND");
            }
            else
            {
                return XMLUtils.SaveObject(xmlDoc, this, "COMMAND", false);
            }
        }

        /// <summary>
        /// Always returns true. Load problems inside sub-commands are logged by BaseCommandUtils
        /// and never reported here.
        /// </summary>
        public virtual bool LoadObject(XmlElement xmlObj)
        {
            BaseCommandUtils.LoadCommand(xmlObj, this);
            return true;
        }

        #endregion

        #region Interface requirments of inherited classes.
        /// <summary>
        /// Each command must return a new copy of itself,
        /// (works same way as ICloneable).
        /// </summary>
        public abstract ICommandInterface CreateNewObject();

        /// <summary>
        /// Lets BaseCommandUtils create a command from the instance its plug-in manager keeps.
        /// </summary>
        object ICreateAble.Clone()
        {
            return CreateNewObject();
        }
        #endregion

        #region Declare Result
        /// <summary>
        /// The GUI may need to list the results that a command, as defined by an individual command
        /// properties, producing such as it can be stored in some form of database for cross-reference
        /// by the user and/or other applications.
        /// </summary>
        /// <param name="ResultContext">
        /// Set of services for the instance of results management *this instance* unik (in this
        /// variety) to the instance. There are other types that are used across multiple objects.
        /// </param>
        /// <returns>
        /// True if declarations occurred, false otherwise.
        /// </returns>
        /// <remarks>
        /// This is called prior to run once the GUI has it's list of Commands and Composites (including
        /// Macro's as a type of composite command). It is not necessary for components that can only
        /// have sub-components but will be required for all others and sub-components of composites.
        /// </remarks>
        public virtual bool DeclareResults(IAppContext AppContext, IResultContext ResultContext)
        {
            return false;
        }
        #endregion

       

        #region Methods form Run and related
        #region Events
        /// <summary>
        /// Invoked by a thread reacting to this command invoking UpdateOutput
        /// </summary>
        public event UpdateOutputHandler OnUpdateOutput;

        /// <summary>
        /// Invoked by a thread reacting to this command invoking RunInMainThread
        /// </summary>
        public event RunInMainThreadHandler OnRunInMainThread;

        #endregion

        /// <summary>
        /// The security lookup is done at most once per instance. Copies made through CopyInto
        /// inherit the decided flag, so they never ask again. Internal commands are always allowed.
        /// When there is no context or no INorleriaSecurity helper, the flag keeps its current
        /// value, true by default, and is still marked as decided.
        /// </summary>
        private void DetermineSecurityStatus(IAppContext AppContext)
        {
            // Check to see if it has been done already; it is time consuming
            if (!m_SecurityStatusDetermined)
            {
                // Determine the conditions under which this component is in use.
                if (m_Internal == false)
                {
                    // Not a Macro Command so do normal processing.
                    if (AppContext != null && AppContext.SecurityHelper != null
                        && (AppContext.SecurityHelper is INorleriaSecurity))
                    {
                        INorleriaSecurity NorleriaSecurity = AppContext.SecurityHelper as INorleriaSecurity;
                        // The access check uses the bare class name. For example,
                        // "BaseCommandObject.SomeCommand" becomes "SomeCommand". A name whose only
                        // dot is at index 0 is left as it is.
                        string Fullname = this.GetType().ToString();
                        int LastDot = Fullname.LastIndexOf('.');
                        if (LastDot > 0)
                        {
                            Fullname = Fullname.Substring(LastDot + 1);
                        }

                        int AccessFlags = NorleriaSecurity.AccessCheckByName(Fullname);

                        // Any nonzero flag value counts as allowed. Only 0 denies.
                        m_AllowedBySecurityServer = (AccessFlags != 0);
                    }
                }
                else
                {
                    m_AllowedBySecurityServer = true;
                }

                // Done now
                m_SecurityStatusDetermined = true;
            }
        }

        /// <summary>
        /// Run this command.
        /// </summary>
        /// <param name="Mode">
        /// The mode static, RUN_NORMAL, RUN_TEST, or RUN_SEQUENCE, or RUN_DETERMINE_IF_ALLOWED.
        /// These represent the different execution modes of a command.
        /// </param>
        /// <param name="AppContext">
        /// The application-wide context reference (containing input, output, and logging mechanisms).
        /// </param>
        /// <returns>
        /// The result of the invocation.
        /// </returns>
        public bool Run(RunModes Mode, IAppContext AppContext)
        {
            // Execute is called only when the state is COMMAND_ENABLED. A disabled or denied
            // command returns false, just as a failed run does.
            bool CommandStatus = false;

            // First find out if this command is allowed by security standards.
            if (IsCommandAllowed(Mode, AppContext) == EnabledState.COMMAND_ENABLED)
            {
                CommandStatus = Execute(Mode, AppContext);
            }

            return CommandStatus;
        }

        /// <summary>
        /// Determine whether the command is completely enabled for execution.
        /// </summary>
        /// <param name="Mode">
        /// One of the RUN mode constants.
        /// </param>
        /// <param name="AppContext">
        /// The context in which this command is being executed.
        /// </param>
        /// <returns>
        /// Test how the command is specific to whether it can be run, this cannot be overridden.
        ///
        /// </returns>
        public EnabledState IsCommandAllowed(RunModes Mode, IAppContext AppContext)
        {
            // Must come first so m_AllowedBySecurityServer is decided before it is read below.
            DetermineSecurityStatus(AppContext);

            EnabledState State = EnabledState.COMMAND_ENABLED;

            // The command is not allowed if the access is denied,
            // but there is one exception to that rule.
            // If this call is made by the context menu code, it wants to know if the
            // command is supposed to appear in the menu. Sadly it can't tell if the
            // reason for not being allowed is a bad context or the user does not have
            // permission to operate this command.
            // The solution is to not allow it if the command is disabled, but set especial
            // flags if the reason is security.
            // The Run flags return if the command is allowed or not.
            if (m_AllowedBySecurityServer || (Mode == RunModes.RUN_DETERMINE_IF_ALLOWED))
            {
                // Can't run if the operation is not valid for the current context.
                if (OperationValidForCurrentContext(AppContext) == false)
                {
                    State = EnabledState.COMMAND_DISABLED;
                }
            }
            else
            {
                // Access denied is reported in every mode but RUN_DETERMINE_IF_ALLOWED. That menu
                // query ignores the security result and checks only the context. This lets the
                // menu code tell a permission problem apart from a wrong context.
                State = EnabledState.COMMAND_ACCESS_DENIED;
            }

            return State;
        }

        /// <summary>
        /// Determine whether this operation is valid for this context.
        /// </summary>
        /// <param name="AppContext">
        /// The context.
        /// </param>
        /// <returns>
        /// True if valid, false if not.
        /// </returns>
        protected virtual bool OperationValidForCurrentContext(IAppContext AppContext)
        {
            // Override to hide the command in contexts where it cannot work. A false result gives
            // COMMAND_DISABLED, not access denied.
            return true;
        }
        #endregion

        #region Collection Routines
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Works only on composites. Reading an index at or past the end gives null, and writing
        /// there is ignored. A negative index goes through to ArrayList, which throws.
        /// </summary>
        public object this[int index]
        {
            get
            {
                if (IsComposite)
                {
                    if (index < m_SubComponents.Count)
                    {
                        return m_SubComponents[index];
                    }
                }

                return null;
            }
            set
            {
                if (IsComposite)
                {
                    if (index < m_SubComponents.Count)
                    {
                        m_SubComponents[index] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Like the other mutators below, this silently does nothing on a non-composite command.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (IsComposite == true)
            {
                m_SubComponents.RemoveAt(index);
            }
        }

        public void Insert(int index, object value)
        {
            if (IsComposite == true)
            {
                m_SubComponents.Insert(index, value);
            }
        }

        public void Remove(object value)
        {
            if (IsComposite == true)
            {
                m_SubComponents.Remove(value);
            }
        }

        public bool Contains(object value)
        {
            return (IsComposite == true && m_SubComponents.Contains(value));
        }

        public void Clear()
        {
            if (IsComposite == true)
            {
                m_SubComponents.Clear();
            }
        }

        public int IndexOf(object value)
        {
            if (IsComposite == true)
            {
                return m_SubComponents.IndexOf(value);
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns -1 on a non-composite command. LoadCommand adds children through this method, so
        /// a non-composite that loads child COMMAND nodes ends up with none.
        /// </summary>
        public int Add(object value)
        {
            if (IsComposite == true)
            {
                return m_SubComponents.Add(value);
            }
            return -1;
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Counts m_SubComponents whether or not the command is composite. The indexer and IndexOf,
        /// by contrast, check IsComposite.
        /// </summary>
        public int Count
        {
            get { return m_SubComponents.Count; }
        }

        void ICollection.CopyTo(System.Array array, int index)
        {
            m_SubComponents.CopyTo(array, index);
        }

        public object SyncRoot
        {
            get { return null; }
        }

        public IEnumerator GetEnumerator()
        {
            return new ComponentEnumerator(this);
        }
        #endregion

        #region Enumerator Subclass
        /// <summary>
        /// Walks the live sub-component list rather than a copy. Adding or removing items while
        /// enumerating shifts what MoveNext returns next.
        /// </summary>
        class ComponentEnumerator : IEnumerator
        {
            private ArrayList m_ComponentObjects;
            private int m_Location;

            public ComponentEnumerator(BaseCommandObj BaseComponent)
            {
                m_ComponentObjects = BaseComponent.m_SubComponents;
                // Starts one place before the first item, so Current throws until MoveNext has
                // returned true.
                m_Location = -1;
            }

            public void Reset()
            {
                m_Location = -1;
            }

            public object Current
            {
                get
                {
                    if (m_Location < 0 || m_Location >= m_ComponentObjects.Count)
                    {
                        throw new InvalidOperationException("Illegal enumerator");
                    }
                    return m_ComponentObjects[m_Location];
                }
            }

            public bool MoveNext()
            {
                bool MoveAllowed = false;

                ++m_Location;

                if (m_Location < m_ComponentObjects.Count)
                {
                    MoveAllowed = true;
                }

                return MoveAllowed;
            }
        }
        #endregion

        #region result methods
        /// <summary>
        /// A result GUID is created only when none has been set and a category is given. Later
        /// calls reuse it, so repeated declarations register under the same ID.
        /// </summary>
        public virtual bool DeclareBaseResult(IResultContext ResultContext, string CategoryID)
        {
            bool Declared = false;

            if (ResultContext != null)
            {
                // Declare a GUID for the result set
                if (ResultIDFactory.IsNullGuid(m_ResultGuid) && CategoryID != null)
                {
                    m_ResultGuid = ResultIDFactory.CreateUniqueID();
                }

                Declared = ResultContext.AddResultComposite(CategoryID, m_ResultGuid, this);

                // If we now have a valid guid declare the composite (must be when GUI
                // asks or result directory won't really work)
                if (Declared)
                {
                    // Get the composite back (it may exist already) so the name gets set
                    ICommandInterface Composite = null;
                    // The context may already hold a composite for this ID. It is fetched again so
                    // its Name follows this command's current name.
                    ResultContext.GetResultItem(CategoryID, m_ResultGuid, ref Composite);

                    if (Composite != null)
                    {
                        Composite.Name = this.Name;
                    }
                }
            }

            return Declared;
        }

        /// <summary>
        /// Returns false without calling the context when either the context or the parameter name
        /// is null. DataID is then left unchanged.
        /// </summary>
        public virtual bool DeclareSingleResult(IResultContext ResultContext, ref Guid DataID, string Category,
                                    string ParameterName)
        {
            bool Declared = false;

            if (ResultContext != null && ParameterName != null)
            {
                Declared = ResultContext.DeclareSingleResult(ref DataID, Category, ParameterName);
            }

            return Declared;
        }

        /// <summary>
        /// Returns true whenever a handler is attached, even though the handler's result is never
        /// checked. With Wait set, this thread polls every 100 ms until the completion callback
        /// clears m_WaitForInvoke. Without Wait it returns straight after BeginInvoke.
        /// </summary>
        public bool UpdateOutput(object Runtime, bool Wait)
        {
            bool UpdateOK = false;

            if (OnUpdateOutput != null)
            {
                // The flag is shared with RunInMainThread, so only one waiting hand-off per
                // instance can be in flight at a time.
                m_WaitForInvoke = Wait;

                OnUpdateOutput.BeginInvoke(this, Runtime, new AsyncCallback(CallEndInvokeUpdateOutput), OnUpdateOutput);

                while(m_WaitForInvoke)
                {
                    Thread.Sleep(100);
                }

                UpdateOK = true;
            }

            return UpdateOK;
        }

        /// <summary>
        /// Always returns true. With no subscriber, a command that implements
        /// ICommandRunInMainThread runs MainThreadRun directly on the calling thread, and any other
        /// command does nothing.
        /// </summary>
        public bool RunInMainThread(object Runtime, bool Wait)
        {
            if (OnRunInMainThread != null)
            {
                m_WaitForInvoke = Wait;

                OnRunInMainThread.BeginInvoke(this, Runtime, new AsyncCallback(CallEndInvokeRunInMainThread), OnRunInMainThread);

                while(m_WaitForInvoke)
                {
                    Thread.Sleep(100);
                }
            }
            else
            {
                ICommandRunInMainThread RunInMainThread = this as ICommandRunInMainThread;

                if (RunInMainThread != null)
                {
                    RunInMainThread.MainThreadRun(Runtime);
                }
            }

            return true;
        }

        private void CallEndInvokeUpdateOutput(IAsyncResult result)
        {
            try
            {
                UpdateOutputHandler Delegate = result.AsyncState as UpdateOutputHandler;
                if (Delegate != null)
                {
                    // Cleared before EndInvoke so the waiting caller is released even when the
                    // handler threw. EndInvoke then rethrows that exception, and it is logged here
                    // rather than passed on.
                    m_WaitForInvoke = false;
                    Delegate.EndInvoke(result);
                }
            }
            catch (Exception )
            {
                // Ignore exceptions, don't let it screw up the commands.
                Logging.LogException();
            }
        }

        private void CallEndInvokeRunInMainThread(IAsyncResult result)
        {
            try
            {
                RunInMainThreadHandler Delegate = result.AsyncState as RunInMainThreadHandler;
                if (Delegate != null)
                {
                    // Same ordering as the UpdateOutput callback: release the waiter first, then
                    // collect the result.
                    m_WaitForInvoke = false;
                    Delegate.EndInvoke(result);
                }
            }
            catch (Exception)
            {
                // Ignore exceptions, don't let it screw up the commands.
                Logging.LogException();
            }
        }
        #endregion
        // Cannot hide inherited EXECUTE do to required.
        #region Required for Reflection, Do not hide
        /// <summary>
        /// Contains the implementation of the command behavior
        /// </summary>
        /// <param name="Mode"></param>
        /// <param name="AppContext"></param>
        /// <returns>
        /// True if command succeeded, false if there was a problem
        /// </returns>
        protected abstract bool Execute(RunModes Mode, IAppContext AppContext);
        #endregion

        /// <summary>
        /// Get a user control set by the Execute command, the set may change as our command
        /// is executed so the controls are maintained by the GUI.
        /// </summary>
        /// <param name="RunTimeForm">
        /// The form to store the controls on.
        /// </param>
        /// <param name="ControlName">
        /// The name of the control to add.
        /// </param>
        /// <returns>
        /// The user control is returned, or null if there is a problem. When called from a
        /// call from somewhere that requires this, a thread switch will be done automatically
        /// if not already running in the GUI thread.
        /// </returns>
        public Control GetUserControl(Object RunTimeForm, string ControlName)
        {
            // Returns null when RunTimeForm is not a Form. Only the form's direct children are
            // searched, by exact case-sensitive name, so controls nested inside panels are not
            // found.
            Control RequiredControl = null;
            Form RunTimeContainer = null;

            if (RunTimeForm != null)
            {
                RunTimeContainer = RunTimeForm as Form;
            }

            if (RunTimeContainer != null)
            {
                if (RunTimeContainer.InvokeRequired)
                {
                    // We need a thread switch
                    GetControlCallback CallBack = new GetControlCallback(GetUserControl);

                    // Re-enters this method on the form's UI thread. The call blocks until that
                    // thread has searched the controls.
                    RequiredControl = RunTimeContainer.Invoke(CallBack, RunTimeForm, ControlName) as Control;
                }
                else
                {
                    if (RunTimeContainer.Controls != null)
                    {
                        foreach (Control ChildControl in RunTimeContainer.Controls)
                        {
                            if (ChildControl.Name.Equals(ControlName))
                            {
                                RequiredControl = ChildControl;
                                break;
                            }
                        }
                    }
                }
            }

            return RequiredControl;
        }

        /// <summary>
        /// GetYofBottomUserControl
        /// </summary>
        /// <remarks>
        /// This is a helper function used to find space to place a new control just below
        /// the lowest control that fits on the screen. If a control has height = clientsize
        /// of a control then the control is probably bigger than the screen and we ignore it.
        /// This call allows a control to be placed without knowing what other controls were 
        /// previously added or what the arrangement is.
        /// To use this function a new control is created with the calculated position of the 
        /// bottom then the control added to the RunTimeForm.
        /// </remarks>
        public int GetYofBottomUserControl(Form RunTimeForm, int ctrlHeight)
        {
            // Gives the Y position just below the lowest control. For example, with a 400 client
            // height, the lowest bottom at 120 and ctrlHeight 50, it returns 120. With the lowest
            // bottom at 380, it is clamped to 400 - 50 = 350. An empty form gives 0.
            int bottom = 0;

            foreach (Control c in RunTimeForm.Controls)
            {
                // The next-step button and status strip sit at the edge of the form, so they are
                // left out of the stacking.
                if (c != null && !c.Name.Equals("NextStepButton") && !c.Name.Equals("StatusStrip"))
                {
                    // A control within one pixel of the full client height is treated as filling
                    // the form and is skipped. Otherwise every new control would land at the
                    // bottom.
                    if (c.Height < RunTimeForm.ClientSize.Height-1)
                    {
                        int ctrl_bottom = c.Top + c.Height;
                        if (ctrl_bottom > bottom)
                        {
                            bottom = ctrl_bottom;
                        }
                    }
                }
            }

            // Check height in bounds (or will be cut off)
            if ((bottom + ctrlHeight) > RunTimeForm.ClientSize.Height)
            {
                // If ctrlHeight is larger than the client height, the result is negative.
                bottom = RunTimeForm.ClientSize.Height-ctrlHeight;
            }

            return bottom;
        }

        // The context check methods (above) have to be run in the GUI proper, the following
        // provides the solution by using the System.Windows.Forms.Invoke method to force
        // execution in the right thread.
        private delegate Control GetControlCallback(Object RuntimeForm, string name);
    }
    #endregion
}
