/*
 * Tests how BaseCommandUtils.CreateMacroObjectFromXML builds command trees from COMMAND elements.
 * Each element's TYPE attribute picks the command class, and its other attributes set the settings
 * by field name, such as m_Name. Failures are logged to standard error and skipped. Trees written
 * by SaveObject must load back to the same XML.
 */
using System.IO;
using System.Xml;
using CommandInterfaces;
using Xunit;

namespace BaseCommandObject.Tests
{
    /// <summary>
    /// Loading commands from COMMAND elements and saving them again.
    /// </summary>
    public class BaseCommandUtilsTests
    {
        /// <summary>
        /// Full type names as the TYPE attribute holds them; SaveObject writes these same names.
        /// </summary>
        private const string Leaf = "BaseCommandObject.Tests.TestCommand";
        private const string Macro = "BaseCommandObject.Tests.MacroCommand";

        private static XmlElement Parse(string Xml)
        {
            XmlDocument Doc = new XmlDocument();
            Doc.LoadXml(Xml);
            return Doc.DocumentElement;
        }

        [Fact]
        public void LoadsNestedCompositeFromCommandElement()
        {
            // The comment node between the children must be skipped, and m_Repeat='3' must reach
            // the field behind the Repeat property.
            string Xml = "<COMMAND TYPE='" + Macro + "' m_Name='Macro'>" +
                         "<COMMAND TYPE='" + Leaf + "' m_Name='First' m_Repeat='3'/><!-- note -->" +
                         "<COMMAND TYPE='" + Macro + "' m_Name='Inner'><COMMAND TYPE='" + Leaf + "' m_Name='Second'/></COMMAND>" +
                         "</COMMAND>";

            MacroCommand Loaded = BaseCommandUtils.CreateMacroObjectFromXML(Parse(Xml)) as MacroCommand;

            Assert.NotNull(Loaded);
            Assert.Equal("Macro", Loaded.Name);
            Assert.Equal(2, Loaded.Count);
            // Count holds only the 2 direct children, while the total of 3 adds Second, which sits
            // inside Inner.
            Assert.Equal(3, Loaded.TotalNumberOfCommands);
            TestCommand First = Assert.IsType<TestCommand>(Loaded[0]);
            Assert.Equal("First", First.Name);
            Assert.Equal(3, First.Repeat);
            MacroCommand Inner = Assert.IsType<MacroCommand>(Loaded[1]);
            Assert.Equal("Second", ((ICommandInterface)Inner[0]).Name);

            // Each load creates new commands rather than handing out the plug-in's kept instance.
            Assert.NotSame(Loaded, BaseCommandUtils.CreateMacroObjectFromXML(Parse(Xml)));
        }

        [Fact]
        public void UnknownTypeIsLoggedAndOtherNodesGiveNull()
        {
            TextWriter OldError = System.Console.Error;
            StringWriter Error = new StringWriter();
            System.Console.SetError(Error);
            try
            {
                // A TYPE naming no command class that can be found gives null for the root.
                Assert.Null(BaseCommandUtils.CreateMacroObjectFromXML(Parse("<COMMAND TYPE='No.Such.Command'/>")));

                // An unknown sub-command is skipped and its siblings still load.
                XmlElement Composite = Parse("<COMMAND TYPE='" + Macro + "'><COMMAND TYPE='No.Such.Command'/>" +
                                             "<COMMAND TYPE='" + Leaf + "' m_Name='Kept'/></COMMAND>");
                MacroCommand Loaded = (MacroCommand)BaseCommandUtils.CreateMacroObjectFromXML(Composite);
                Assert.Equal("Kept", ((ICommandInterface)Assert.Single(Loaded)).Name);
            }
            finally
            {
                System.Console.SetError(OldError);
            }
            // The text captured from standard error names CreateMacroObjectFromXML as the method
            // that reported the failure.
            Assert.Contains("CreateMacroObjectFromXML", Error.ToString());

            // An element not named COMMAND is refused even when its TYPE is valid, and so is a
            // node that is not an element at all.
            Assert.Null(BaseCommandUtils.CreateMacroObjectFromXML(Parse("<OTHER TYPE='" + Leaf + "'/>")));
            XmlDocument Doc = new XmlDocument();
            Assert.Null(BaseCommandUtils.CreateMacroObjectFromXML(Doc.CreateComment("COMMAND")));

            ICommandInterface Command;
            // A type that is not a command, here System.Object, cannot be cloned, and the out
            // value is left null.
            Assert.False(BaseCommandUtils.CloneByFullName("System.Object", out Command));
            Assert.Null(Command);
        }

        [Fact]
        public void SaveWritesTypeSettingsAndNestedSubCommands()
        {
            // The tree is built in code: Root holds First, with Repeat 5, and Inner, which holds
            // Second, whose Comment is "Deep".
            MacroCommand Root = new MacroCommand();
            Root.Name = "Root";
            TestCommand First = new TestCommand();
            First.Name = "First";
            First.Repeat = 5;
            MacroCommand Inner = new MacroCommand();
            TestCommand Second = new TestCommand();
            Second.Comment = "Deep";
            Inner.Add(Second);
            Root.Add(First);
            Root.Add(Inner);

            XmlElement Saved = Root.SaveObject(new XmlDocument());

            Assert.Equal("COMMAND", Saved.Name);
            Assert.Equal(Macro, Saved.GetAttribute("TYPE"));
            Assert.Equal("Root", Saved.GetAttribute("m_Name"));
            XmlElement SavedFirst = (XmlElement)Saved.ChildNodes[0];
            Assert.Equal(Leaf, SavedFirst.GetAttribute("TYPE"));
            // m_Repeat is written as text from its PersistOnly field.
            Assert.Equal("5", SavedFirst.GetAttribute("m_Repeat"));
            // m_Values, an ArrayList with no text form, is left out.
            Assert.False(SavedFirst.HasAttribute("m_Values"));
            // The AccessOnly Repeat property is not saved under its own name.
            Assert.False(SavedFirst.HasAttribute("Repeat"));
            // Inner's element nests its own child, so Second's m_Comment sits one level deeper.
            Assert.Equal("Deep", ((XmlElement)Saved.ChildNodes[1].FirstChild).GetAttribute("m_Comment"));
        }

        [Fact]
        public void SavedTreeLoadsBackEqual()
        {
            string Xml = "<COMMAND TYPE='" + Macro + "' m_Name='Macro'>" +
                         "<COMMAND TYPE='" + Leaf + "' m_Name='A' m_Repeat='7'/>" +
                         "<COMMAND TYPE='" + Macro + "' m_Name='B'><COMMAND TYPE='" + Leaf + "' m_Name='C'/></COMMAND>" +
                         "<COMMAND TYPE='" + Leaf + "' m_Name='D' m_IsEditable='False'/>" +
                         "</COMMAND>";
            // The tree is saved once before comparing, so both sides of the final check are saved
            // forms rather than the hand-written text.
            XmlElement Saved = BaseCommandUtils.CreateMacroObjectFromXML(Parse(Xml)).SaveObject(new XmlDocument());

            ICommandInterface Loaded = BaseCommandUtils.CreateMacroObjectFromXML(Saved);

            Assert.Equal(4, Loaded.TotalNumberOfCommands);
            Assert.Equal("D", ((ICommandInterface)((MacroCommand)Loaded)[2]).Name);
            // Saving the reloaded tree gives the same XML text, so a load followed by a save keeps
            // every saved attribute and the order of the children.
            Assert.Equal(Saved.OuterXml, Loaded.SaveObject(new XmlDocument()).OuterXml);
        }
    }
}
