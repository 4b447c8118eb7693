/*
 * Exercises BaseCommandObj through the TestCommand and MacroCommand plug-ins and the TestContext
 * and TestResultContext hosts. The tests cover copying settings, the security check before
 * Execute, and the list operations of composite and leaf commands. They also cover declaring
 * results, handing output and main-thread work to handlers, and finding controls on a form run on
 * its own STA thread.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CommandInterfaces;
using NorleriaDefines;
using Xunit;

namespace BaseCommandObject.Tests
{
    /// <summary>
    /// Copying, running, holding sub-commands, results, UI hand-off and controls.
    /// </summary>
    public class BaseCommandObjTests
    {
        [Fact]
        public void CopyIntoSnapshotsAndRestoresSettings()
        {
            TestCommand Original = new TestCommand();
            Original.Name = "Original";
            Original.Repeat = 4;
            Original.Values.Add(1);
            Original.CollapseComposite = true;
            TestCommand Snapshot = new TestCommand();

            // After this copy, the changes made to Original below must not reach Snapshot. Copying
            // back restores Name to "Original" and Values to [1] rather than [1, 2].
            Original.CopyInto(Snapshot);
            Original.Name = "Changed";
            Original.Values.Add(2);
            Snapshot.CopyInto(Original);

            Assert.Equal("Original", Original.Name);
            Assert.Equal(4, Snapshot.Repeat);
            Assert.True(Snapshot.CollapseComposite);
            Assert.Equal(new ArrayList { 1 }, Original.Values);
            // Copying back gives Original its own list of values, not the one Snapshot holds.
            Assert.NotSame(Original.Values, Snapshot.Values);
            // A null target must be accepted; the test fails if this call throws.
            Original.CopyInto(null);
        }

        [Fact]
        public void RunExecutesWhenAllowed()
        {
            TestCommand Command = new TestCommand();
            TestContext Context = new TestContext();

            Assert.True(Command.Run(RunModes.RUN_NORMAL, Context));
            Assert.Equal(1, Command.Runs);
            // The security helper is asked with the short class name, not the full type name, and
            // Flags of 1, being non-zero, allows the run.
            Assert.Equal("TestCommand", Context.AskedName);
            Assert.Equal(CommandCheckStates.CHECK_STATE_OK, Command.GetCommandCheckState(Context));
        }

        [Fact]
        public void AccessDeniedInEveryModeButTheMenuQueryWhichChecksContext()
        {
            TestCommand Command = new TestCommand();
            TestContext Context = new TestContext();
            Context.Flags = 0;

            // With Flags 0, runs in normal and test mode both return false before Execute is
            // reached, so Runs stays 0.
            Assert.False(Command.Run(RunModes.RUN_NORMAL, Context));
            Assert.False(Command.Run(RunModes.RUN_TEST, Context));
            Assert.Equal(0, Command.Runs);
            Assert.Equal(EnabledState.COMMAND_ACCESS_DENIED, Command.IsCommandAllowed(RunModes.RUN_SEQUENCE, Context));
            // In the RUN_DETERMINE_IF_ALLOWED query the answer is DISABLED, from
            // OperationValidForCurrentContext, rather than ACCESS_DENIED, even though the flags
            // still deny access.
            Command.ValidContext = false;
            Assert.Equal(EnabledState.COMMAND_DISABLED, Command.IsCommandAllowed(RunModes.RUN_DETERMINE_IF_ALLOWED, Context));
            Assert.False(Command.Run(RunModes.RUN_SEQUENCE, Context));
            // The security decision is made once per command.
            Assert.Equal(1, Context.Checks);

            TestCommand Unchecked = new TestCommand();
            // A null context is accepted: Run returns true and the command executes.
            Assert.True(Unchecked.Run(RunModes.RUN_NORMAL, null));
        }

        [Fact]
        public void CompositeHoldsAndWalksSubCommands()
        {
            MacroCommand Macro = new MacroCommand();
            MacroCommand Inner = new MacroCommand();
            TestCommand A = new TestCommand();
            TestCommand B = new TestCommand();
            TestCommand C = new TestCommand();
            Inner.Add(C);
            Macro.Add(A);
            Macro.Add(Inner);
            // Inserting at 0 puts B ahead of the two commands already added, giving B, A, Inner.
            Macro.Insert(0, B);

            Assert.Equal(new object[] { B, A, Inner }, Macro.Cast<object>());
            Assert.Equal(3, Macro.Count);
            // 4 counts B, A and Inner, plus C inside Inner; Macro itself is not counted.
            Assert.Equal(4, Macro.TotalNumberOfCommands);
            Assert.Equal(1, Macro.IndexOf(A));
            // An index past the end, 3 here, gives null instead of throwing.
            Assert.Null(Macro[3]);
            // The setter replaces B, giving C, A, Inner before A is removed.
            Macro[0] = C;
            Macro.Remove(A);
            Assert.Equal(new object[] { C, Inner }, Macro.Cast<object>());
            Assert.False(Macro.Contains(A));
            Macro.RemoveAt(0);
            Assert.Same(Inner, Macro[0]);
            Macro.Clear();
            Assert.Empty(Macro);

            IEnumerator Walker = Inner.GetEnumerator();
            // Reading Current before the first MoveNext throws, as the IEnumerator contract
            // requires.
            Assert.Throws<InvalidOperationException>(() => Walker.Current);
            Assert.True(Walker.MoveNext());
            Assert.Same(C, Walker.Current);
            Assert.False(Walker.MoveNext());
        }

        [Fact]
        public void NonCompositeHoldsNoSubCommands()
        {
            TestCommand Leaf = new TestCommand();
            TestCommand Other = new TestCommand();

            // A command without m_IsComposite set takes no sub-commands. Add reports -1, and
            // Insert and the indexer setter leave it empty without throwing.
            Assert.Equal(-1, Leaf.Add(Other));
            Leaf.Insert(0, Other);
            Leaf[0] = Other;
            Assert.Empty(Leaf);
            Assert.Null(Leaf[0]);
            Assert.Equal(-1, Leaf.IndexOf(Other));
            Assert.False(Leaf.Contains(Other));

            System.Xml.XmlDocument Doc = new System.Xml.XmlDocument();
            Doc.LoadXml("<COMMAND><COMMAND TYPE='BaseCommandObject.Tests.TestCommand'/></COMMAND>");
            // Loading succeeds, but the nested COMMAND element is not taken in, as the total of 0
            // shows.
            Assert.True(Leaf.LoadObject(Doc.DocumentElement));
            Assert.Equal(0, Leaf.TotalNumberOfCommands);
        }

        [Fact]
        public void DeclaresResultsWithTheContext()
        {
            TestCommand Command = new TestCommand();
            Command.Name = "Measure";
            TestResultContext Results = new TestResultContext();

            // The first declaration makes a new, non-empty ID and registers it with the context.
            // The item the context hands back for that ID then carries the command's Name.
            Assert.True(Command.DeclareBaseResult(Results, "Category"));
            Guid ResultID = Command.ResultID;
            Assert.NotEqual(Guid.Empty, ResultID);
            Assert.Equal(ResultID, Results.CompositeID);
            Assert.Equal("Measure", Results.Item.Name);
            // Declaring again keeps the ID already held rather than making a new one.
            Assert.True(Command.DeclareBaseResult(Results, "Category"));
            Assert.Equal(ResultID, Command.ResultID);
            Assert.False(Command.DeclareBaseResult(null, "Category"));

            Guid DataID = Guid.Empty;
            // A null parameter name is refused before the context is asked, so its count of
            // declarations stays 0.
            Assert.False(Command.DeclareSingleResult(Results, ref DataID, "Category", null));
            Assert.Equal(0, Results.SingleDeclarations);
            Assert.True(Command.DeclareSingleResult(Results, ref DataID, "Category", "Width"));
            Assert.NotEqual(Guid.Empty, DataID);
        }

        [Fact]
        public void UpdateOutputWaitsForItsHandler()
        {
            TestCommand Command = new TestCommand();
            // With no handler attached, nothing takes the output and the call reports false.
            Assert.False(Command.UpdateOutput("runtime", true));

            bool Handled = false;
            Command.OnUpdateOutput += delegate(ICommandInterface Sender, object Runtime)
            {
                // The delay makes the check below fail unless UpdateOutput, called with true,
                // waits for the handler to finish before returning.
                Thread.Sleep(300);
                Handled = Sender == Command && (string)Runtime == "runtime";
                return true;
            };

            Assert.True(Command.UpdateOutput("runtime", true));
            Assert.True(Handled);
        }

        [Fact]
        public void RunInMainThreadHandsWorkToHandlerOrRunsItDirectly()
        {
            TestCommand Command = new TestCommand();
            // With no OnRunInMainThread handler, the command's own MainThreadRun is called with
            // the runtime object.
            Assert.True(Command.RunInMainThread("direct", true));
            Assert.Equal("direct", Command.MainThreadRuntime);

            object Received = null;
            Command.OnRunInMainThread += delegate(ICommandInterface Sender, object Runtime)
            {
                Thread.Sleep(300);
                Received = Runtime;
            };

            Assert.True(Command.RunInMainThread("handed", true));
            Assert.Equal("handed", Received);
            // Once a handler is attached the work goes only to it, and MainThreadRun is not called
            // again.
            Assert.Equal("direct", Command.MainThreadRuntime);
        }

        [Fact]
        public void FindsAndPlacesControlsOnRunTimeForm()
        {
            Form RunTimeForm = null;
            ManualResetEvent Shown = new ManualResetEvent(false);
            // The form gets its own STA thread and message loop, as Windows Forms needs, so calls
            // from the test thread are cross-thread calls.
            Thread UIThread = new Thread(() =>
            {
                RunTimeForm = new Form();
                RunTimeForm.ClientSize = new System.Drawing.Size(300, 400);
                RunTimeForm.Controls.Add(new Button { Name = "Go", Top = 100, Height = 20 });
                Panel Holder = new Panel { Name = "Holder", Top = 10, Height = 30 };
                Holder.Controls.Add(new Label { Name = "Nested" });
                RunTimeForm.Controls.Add(Holder);
                RunTimeForm.Controls.Add(new Label { Name = "StatusStrip", Top = 380, Height = 20 });
                RunTimeForm.Shown += delegate { Shown.Set(); };
                Application.Run(RunTimeForm);
            });
            UIThread.SetApartmentState(ApartmentState.STA);
            UIThread.Start();
            // Waits up to 20 seconds for the form to be shown, so its controls exist before they
            // are looked up.
            Assert.True(Shown.WaitOne(20000));

            try
            {
                TestCommand Command = new TestCommand();

                // GetUserControl is called straight from the test thread while InvokeRequired is
                // true. It finds only controls placed directly on the form, not Nested inside
                // Holder, and gives null for an object that is not a form.
                Assert.True(RunTimeForm.InvokeRequired);
                Assert.Equal("Go", Command.GetUserControl(RunTimeForm, "Go").Name);
                Assert.Null(Command.GetUserControl(RunTimeForm, "Nested"));
                Assert.Null(Command.GetUserControl("not a form", "Go"));

                // Go ends at 100 + 20 = 120, the answer for a height of 50. Holder ends at 40 and
                // StatusStrip at 400.
                int Bottom = (int)RunTimeForm.Invoke(new Func<int>(() => Command.GetYofBottomUserControl(RunTimeForm, 50)));
                Assert.Equal(120, Bottom);
                // A height of 300 gives 100 instead of Go's bottom, which equals the client height
                // of 400 less 300.
                Bottom = (int)RunTimeForm.Invoke(new Func<int>(() => Command.GetYofBottomUserControl(RunTimeForm, 300)));
                Assert.Equal(100, Bottom);
            }
            finally
            {
                // Closing the form on its own thread ends Application.Run there, so Join can
                // return.
                RunTimeForm.Invoke(new Action(RunTimeForm.Close));
                UIThread.Join();
            }
        }
    }
}
