namespace NorleriaDefines
{
    /// <summary>
    /// How a composite runs its sub-commands.
    /// </summary>
    public enum ObjectLogicTypes
    {
        LOGIC_SEQUENTIAL
    }

    /// <summary>
    /// How the items of a command tree may be selected.
    /// </summary>
    public enum DataSelectType
    {
        DATA_SELECTION_INDEPENDANT_SUB_COMPONENT
    }

    /// <summary>
    /// The modes a command is run in.
    /// </summary>
    public enum RunModes
    {
        RUN_NORMAL,
        RUN_TEST,
        RUN_SEQUENCE,
        RUN_DETERMINE_IF_ALLOWED
    }

    /// <summary>
    /// Whether a command may run, and if not, why.
    /// </summary>
    public enum EnabledState
    {
        COMMAND_ENABLED,
        COMMAND_DISABLED,
        COMMAND_ACCESS_DENIED
    }

    /// <summary>
    /// Issues with a command's settings that the user should be shown.
    /// </summary>
    public enum CommandCheckStates
    {
        CHECK_STATE_OK
    }
}
