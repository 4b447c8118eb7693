using System.Collections.Generic;
using System.Linq;
using System.Xml;
using CommandInterfaces;
using NorleriaUtilities;
using NorleriaDefines;

namespace BaseCommandObject
{
    /// <summary>
    /// Static helpers that build commands from plugin names and load them, including nested
    /// composites, from COMMAND XML elements.
    /// </summary>
    public class BaseCommandUtils
    {
        /// <summary>
        /// Never throws for a missing or unsuitable type. Command is null and false is returned
        /// unless the plugin supports ICreateAble and its clone is an ICommandInterface.
        /// </summary>
        public static bool CloneByFullName(string FullName, out ICommandInterface Command)
        {
            bool CreatedOK = false;

            Command = null;

            // Get somthing that may be a command, then clone it
            object RawObject = PluginManager.FindByObjectName(FullName);

            if (RawObject != null)
            {
                ICreateAble CreateAble = RawObject as ICreateAble;

                if (CreateAble != null)
                {
                    Command = CreateAble.Clone() as ICommandInterface;

                    if (Command != null)
                    {
                        CreatedOK = true;
                    }
                }
            }

            return CreatedOK;
        }

        /// <summary>
        /// Nodes that are not COMMAND elements, such as comments or whitespace, give null. Creation
        /// failures are logged and also give null, so callers must skip null results.
        /// </summary>
        public static ICommandInterface CreateMacroObjectFromXML(XmlNode child)
        {
            ICommandInterface Command = null;

            if (child.Name == "COMMAND")
            {
                string TypeString = XMLUtils.GetNodeAttributeText(child, "TYPE");

                //
                // This mess is made necessary by the way the .NET resource manager behaves
                // it thinks that messages dumped to the debug output window via OutputDebugString
                // are exceptions and stops except that means that adding a message to a resource
                // string in order to report a problem that is already being handled and can be ignored
                // causes a recycle of the whole program.
                //
                try
                {
                    CloneByFullName(TypeString, out Command);
                }
                catch
                {
                    // This should throw an exception and check the resource, but that sends the system
                    // into an endless lookup trap, so we have to just put a fixed message instead!
                    string ErrorMessage = Properties.Resources.ERR_CMD_CREATE; 

                    // We don't have to change this, just report it.
                    Logging.LogException();
                }

                if (Command == null)
                {
                    // This should throw an exception and check the resource, but that sends the system
                    // into an endless lookup trap, so we have to just put a fixed message instead!
                    string ErrorMessage = Properties.Resources.ERR_CMD_CREATE;

                    // We don't have to change this, just report it.
                    Logging.LogException();
                }
                else
                {
                    // All commands from a file are independent until the composite is complete
                    Command.SelectionType = DataSelectType.DATA_SELECTION_INDEPENDANT_SUB_COMPONENT;

                    // A load failure is only logged. The command is still returned, possibly with
                    // only part of its settings loaded.
                    try
                    {
                        LoadCommand(child as XmlElement, Command);
                    }
                    catch
                    {
                        // This should throw an exception and check the resource, but that sends the system
                        // into an endless lookup trap, so we have to just put a fixed message instead!
                        string ErrorMessage = Properties.Resources.ERR_XML_LOADOBJ_CMD;

                        // We don't have to change this, just report it.
                        Logging.LogException();
                    }
                }
            }

            return Command;
        }

        /// <summary>
        /// Loads the object's own settings first, then appends each child COMMAND as a sub-command.
        /// Existing sub-commands are not cleared, so loading twice into one object duplicates them.
        /// ThisObj must implement IList when the XML has child commands.
        /// </summary>
        public static void LoadCommand(XmlElement xmlObj, object ThisObj)
        {
            // You can't call CreateNewObject as its locally implimented in some commands!
            XMLUtils.LoadObject(xmlObj, ThisObj);

            // A single COMMAND child is enough to make the object be treated as a composite.
            XmlNodeList Children = xmlObj.ChildNodes;

            // Find out if this is a composite or a simple command
            bool IsComposite = false;
            foreach (XmlNode child in Children)
            {
                // Load child, according to its command name
                if (child.Name == "COMMAND")
                {
                    IsComposite = true;
                    break;
                }
            }

            // If a composite create as such.
            ICommandInterface Command = null;
            if (IsComposite)
            {
                Command = ThisObj as ICommandInterface;
            }

            // Create the components that are children
            if (Command != null)
            {
                // Run through all childeren
                foreach (XmlNode child in Children)
                {
                    // Create a command instance for the child referenced in the
                    // COMMAND node.
                    Command = BaseCommandUtils.CreateMacroObjectFromXML(child);

                    // Check what we got is a valid sub command
                    if (Command != null)
                    {
                        (ThisObj as System.Collections.IList).Add(Command);
                    }
                }
            }
        }
    }
}
