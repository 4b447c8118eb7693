/*
 * Reads one XML file and builds a command tree from its root element. It runs that tree in normal
 * mode with a console context that has no security helper. It then writes the tree, saved back to
 * XML, to standard output, and returns an exit code.
 */
using System;
using System.Xml;
using BaseCommandObject;
using CommandInterfaces;
using NorleriaDefines;

namespace BaseCommandExample
{
    /// <summary>
    /// Loads the command tree of a COMMAND XML file, runs it and writes it out saved again.
    /// </summary>
    public class Program
    {
        public static int Main(string[] Args)
        {
            if (Args.Length != 1)
            {
                Console.Error.WriteLine("Usage: BaseCommandExample.exe COMMAND-FILE.xml");
                // Exit code 2 marks wrong usage. Code 1 marks a tree that could not be loaded or a
                // run that failed.
                return 2;
            }

            XmlDocument Doc = new XmlDocument();
            Doc.Load(Args[0]);

            ICommandInterface Command = BaseCommandUtils.CreateMacroObjectFromXML(Doc.DocumentElement);

            if (Command == null)
            {
                Console.Error.WriteLine("No command could be loaded from " + Args[0]);
                return 1;
            }

            Console.WriteLine("Loaded " + Command.Name + " holding " + Command.TotalNumberOfCommands + " commands");

            bool RunOK = Command.Run(RunModes.RUN_NORMAL, new ConsoleAppContext());

            XmlDocument Saved = new XmlDocument();
            // The saved COMMAND element becomes the new document's root, so Save writes the whole
            // tree even when the run failed.
            Saved.AppendChild(Command.SaveObject(Saved));
            Saved.Save(Console.Out);
            Console.WriteLine();

            return RunOK ? 0 : 1;
        }
    }
}
