/*
 * Checks the TestStand tool's forms, version selection and controller. The constructor sets
 * TESTSTAND_STANDIN_DIR to a fresh folder with version folders 2019 and 2020 and selects 2020. Run
 * drives a form through its own message loop and returns the text of its "txtOutput" box. Tests
 * read the files the tool writes under Versions/<version>. Because the environment variable and
 * the Application state belong to the whole process, the assembly runs its tests one after
 * another.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Thread = System.Threading.Thread;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RENDANOR.Tests
{
    /// <summary>
    /// Runs the tool's forms on a TestStand stand-in whose state lives in a temporary folder, with
    /// TestStand 2019 and 2020 installed and 2020 selected.
    /// </summary>
    public class ToolTests : IDisposable
    {
        private readonly string state = Path.Combine(Path.GetTempPath(), "ts_" + Guid.NewGuid().ToString("N"));

        public ToolTests()
        {
            // The two version folders are what makes 2019 and 2020 count as installed.
            Directory.CreateDirectory(Path.Combine(state, "Versions", "2019"));
            Directory.CreateDirectory(Path.Combine(state, "Versions", "2020"));
            Environment.SetEnvironmentVariable("TESTSTAND_STANDIN_DIR", state);
            // Must come after the variable is set, so that the selection acts on this test's
            // folder.
            Installation.SelectVersion("2020");
        }

        public void Dispose() => Directory.Delete(state, true);

        /// <summary>
        /// The config path the tool reports for a version when no config folder has been set.
        /// </summary>
        private string Cfg(string version) => Path.Combine(state, "Versions", version, "Cfg");

        /// <summary>
        /// A missing file reads as no lines, so an absent file can be compared with an empty list.
        /// </summary>
        private static string[] Lines(string file) => File.Exists(file) ? File.ReadAllLines(file) : new string[0];

        /// <summary>
        /// Runs the form's message loop until the application exits, doing the action once it is
        /// shown; gives the output text box's last text.
        /// </summary>
        private static string Run(Form form, Action<Form> whenShown = null)
        {
            string output = null, closing = null;
            // BeginInvoke defers the action until the Shown handler has returned and the loop is
            // running. The output is read after the action.
            form.Shown += (s, e) => form.BeginInvoke((Action)(() => { whenShown?.Invoke(form); output = form.Controls["txtOutput"].Text; }));
            // A form that closes itself may do so before it has been shown.
            form.FormClosing += (s, e) => closing = form.Controls["txtOutput"].Text;
            // Stops the loop and throws after 20 seconds, so a form that never exits cannot hang
            // the run.
            var guard = new System.Windows.Forms.Timer { Interval = 20000 };
            guard.Tick += (s, e) => { guard.Stop(); Application.ExitThread(); throw new TimeoutException("the form did not exit"); };
            guard.Start();
            Application.Run(form);
            guard.Dispose();
            // The text read after the action when the form was shown, otherwise the text it held
            // while closing.
            return output ?? closing;
        }

        private static void Click(Form form, string button) => ((Button)form.Controls[button]).PerformClick();

        [Fact]
        public void MainWindowShowsTheEngineStateAndClosingShutsDownFirst()
        {
            string text = Run(new FrmMain(), form => form.Close());
            Assert.StartsWith("TestStand version: 2020" + Environment.NewLine + "TestStand config path: " + Cfg("2020"), text);
            Assert.Contains("TestStand search paths:", text);
            Assert.Contains("TestStand type palette:", text);
        }

        [Fact]
        public void SelectVersionSwitchesTheActiveVersion()
        {
            new TsVersionSelector().SelectVersion("2019");
            // "3.0" has no version folder, so the selection stays at 2019.
            new TsVersionSelector().SelectVersion("3.0");
            Assert.Equal("2019", Installation.GetSelectedVersion());
            Assert.StartsWith("TestStand version: 2019", Run(new FrmMain(), form => form.Close()));
        }

        [Fact]
        public void SetConfigDirAcceptsExistingFoldersAndResets()
        {
            string configFile = Path.Combine(state, "Versions", "2020", "ConfigDirectory.txt");
            // A folder that does not exist is refused and no ConfigDirectory.txt is written. An
            // empty path later removes the file again.
            Run(new FrmMain(FrmMain.RunMode.SET_TS_CFG_DIR, Path.Combine(state, "missing"), false));
            Assert.False(File.Exists(configFile));
            Run(new FrmMain(FrmMain.RunMode.SET_TS_CFG_DIR, state, false));
            Assert.Equal(state, File.ReadAllText(configFile));
            Assert.Contains("TestStand config path: " + state, Run(new FrmMain(), form => form.Close()));
            Run(new FrmMain(FrmMain.RunMode.SET_TS_CFG_DIR, "", false));
            Assert.False(File.Exists(configFile));
        }

        [Fact]
        public void SetLttConfigAddsSearchPathsAndStepTypesOnce()
        {
            Run(new FrmMain(FrmMain.RunMode.SET_LTT_CONFIG, null, false));
            // The second run repeats the first. Equal on the whole file shows that each path and
            // palette is written only once.
            string text = Run(new FrmMain(FrmMain.RunMode.SET_LTT_CONFIG, null, true), form => form.Close());
            Assert.Equal(TsController.LttSearchPaths, Lines(Path.Combine(Cfg("2020"), "SearchDirectories.txt")));
            Assert.Equal(TsController.LttTypePalettes, Lines(Path.Combine(Cfg("2020"), "TypePalettes.txt")));
            // The output lists each search path on its own line after a tab.
            Assert.Contains("\t" + TsController.LttSearchPaths[1], text);
            Assert.True(File.Exists(TsController.LttTypePalettes[0]));
        }

        [Fact]
        public void ButtonsSetAndRemoveTheLttSearchPathsAndStepTypes()
        {
            Directory.CreateDirectory(Cfg("2020"));
            // A search path that was already there must survive the removal.
            File.WriteAllLines(Path.Combine(Cfg("2020"), "SearchDirectories.txt"), new[] { "/other" });
            string afterSet = null, afterRemove = null;
            Run(new FrmMain(), form =>
            {
                Click(form, "buttonSetLttSearchPath");
                Click(form, "buttonSetLttStepTypes");
                afterSet = form.Controls["txtOutput"].Text;
                Click(form, "buttonRemoveLttSearchPath");
                Click(form, "buttonRemoveLttStepTypes");
                afterRemove = form.Controls["txtOutput"].Text;
                form.Close();
            });
            Assert.Contains("\t" + TsController.LttSearchPaths[0], afterSet);
            Assert.Contains("\t" + TsController.LttTypePalettes[0], afterSet);
            Assert.DoesNotContain(TsController.LttSearchPaths[0], afterRemove);
            Assert.Equal(new[] { "/other" }, Lines(Path.Combine(Cfg("2020"), "SearchDirectories.txt")));
            Assert.Empty(Lines(Path.Combine(Cfg("2020"), "TypePalettes.txt")));
        }

        [Fact]
        public void ApplyAndRemoveLttConfigSetTheFolderAndWriteTheRestartMarker()
        {
            // The marker is a relative path, so it sits in the current directory, and the finally
            // block deletes it.
            string marker = Program.APP_NAME + ".restart";
            var closeMessageBoxes = new System.Windows.Forms.Timer { Interval = 300 };
            Form main = null;
            // Every 300 ms, closes every open form except the main one, which dismisses the
            // message boxes that the buttons open.
            closeMessageBoxes.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f != main).ToList().ForEach(f => f.Close());
            try
            {
                closeMessageBoxes.Start();
                // main is assigned before Run starts, so the timer never closes the form under
                // test.
                Run(main = new FrmMain(), form => Click(form, "buttonSetLttConfig"));
                Assert.Equal("APPLY", File.ReadAllText(marker).Trim());
                Assert.Equal(TsController.LttConfigPath, File.ReadAllText(Path.Combine(state, "Versions", "2020", "ConfigDirectory.txt")));
                Run(main = new FrmMain(), form => Click(form, "buttonRemoveLttConfig"));
                Assert.Equal("REMOVE", File.ReadAllText(marker).Trim());
                Assert.False(File.Exists(Path.Combine(state, "Versions", "2020", "ConfigDirectory.txt")));
            }
            finally
            {
                closeMessageBoxes.Dispose();
                File.Delete(marker);
            }
        }

        [Fact]
        public void PostInstallationWaitsForTheSelectorThenSwitchesTheVersion()
        {
            // With the selection file gone, the form has to wait until the thread below selects
            // 2020 after 1.5 seconds.
            File.Delete(Path.Combine(state, "SelectedVersion.txt"));
            new Thread(() => { Thread.Sleep(1500); Installation.SelectVersion("2020"); }).Start();
            var form = new FrmTsPostInstallation("2019");
            DateTime start = DateTime.Now;
            form.ShowDialog();
            // Elapsed time of at least 1.4 s shows that the form waited. Afterwards it switched to
            // the 2019 it was given.
            Assert.InRange(DateTime.Now - start, TimeSpan.FromSeconds(1.4), TimeSpan.FromSeconds(15));
            Assert.Equal("2019", Installation.GetSelectedVersion());

            // The tool hands a config folder with a trailing backslash to its second instance.
            string tool = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RENDANOR.TS.Tool.exe");
            // Runs the tool through mono. The two backslashes before the closing quote are parsed
            // as one literal backslash, so the folder arrives with one trailing backslash. Waits
            // up to 30 s.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", "\"" + tool + "\" --new-installation --set-config-dir \"" + state + "\\\\\"") { UseShellExecute = false }).WaitForExit(30000);
            Assert.Equal(state + "\\", File.ReadAllText(Path.Combine(state, "Versions", "2019", "ConfigDirectory.txt")));
        }

        [Fact]
        public void SelectorWaitTimesOutAndEventsComeAfterTheCall()
        {
            File.Delete(Path.Combine(state, "SelectedVersion.txt"));
            var selector = new TsVersionSelector();
            string error = "not raised";
            selector.WaitForTestStandVersionSelectorCompleted += (s, e) => error = e;
            // The event is not raised during the call, only after it, so error still holds "not
            // raised".
            selector.WaitForTestStandVersionSelectorAsync(1, 50);
            Assert.Equal("not raised", error);
            Thread.Sleep(1600);
            Assert.Contains("did not finish", error);

            string result = null;
            selector.SelectVersionCompleted += (s, r) => result = r;
            // The result arrives through SelectVersionCompleted after the call returns, hence the
            // wait.
            selector.SelectVersionAsync("2019");
            Thread.Sleep(500);
            Assert.Equal("2019", result);
        }

        [Fact]
        public void ShutdownAnswersTrueUntilItHasFinishedThenFalse()
        {
            var messages = new System.Collections.Generic.List<string>();
            var controller = new TsController((m, clear) => messages.Add(m));
            var finished = new ManualResetEventSlim();
            controller.ShutdownFinished += (s, e) => finished.Set();
            // With nothing loaded, the unload only reports "no sequence file loaded".
            controller.UnloadSequenceFile();
            controller.LoadSequenceFile(typeof(ToolTests).Assembly.Location);
            // Shutdown answers true while it is still in progress, even when called twice, and
            // false once ShutdownFinished has been raised.
            Assert.True(controller.Shutdown());
            Assert.True(controller.Shutdown());
            Assert.True(finished.Wait(5000));
            Assert.False(controller.Shutdown());
            // Version and config path are still readable after shutdown, but GetSearchPaths throws
            // InvalidOperationException.
            Assert.Equal("2020", controller.VersionString);
            Assert.Equal(Cfg("2020"), controller.ConfigPath);
            Assert.Throws<InvalidOperationException>(() => controller.GetSearchPaths());
            string file = typeof(ToolTests).Assembly.Location;
            // The unload message comes from Shutdown, since the test never unloads the loaded file
            // itself.
            Assert.Equal(new[] { "no sequence file loaded", "sequence file loaded: " + file, "sequence file unloaded: " + file }, messages);
        }
    }
}
