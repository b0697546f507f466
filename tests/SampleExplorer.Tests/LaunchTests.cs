/*
 * Tests the launch path in two ways. One test clicks the C# button and waits for the devenv script
 * that UseDevenv writes to record the file it was given. The other checks RunValid with the tools
 * variables cleared.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static SampleExplorer.Tests.SampleTree;

namespace SampleExplorer.Tests
{
    /// <summary>
    /// Job 4: open a sample's project in devenv.
    /// </summary>
    public class LaunchTests
    {
        [Fact]
        public void OpenCSharpProjectRunsDevenvOnTheProjectFile()
        {
            string root = NewFolder();
            string sample = Sample(root, "Grid", "Grid Demo", true, "Grid2008.csproj");
            string record = Path.Combine(root, "opened.txt");
            UseDevenv(record);
            using (MainRibbonForm form = new MainRibbonForm())
            {
                Call(Get(form, "_loader"), "ProcessDirectory", root);
                Call(form, "_fillList");
                // The form is shown so the button can be selected, since PerformClick raises Click
                // only then.
                form.Show();
                ((ListBox)Get(form, "_sampleList")).SelectedIndex = 0;
                ((Button)Get(form, "_csButton")).PerformClick();
            }
            // Devenv runs as a separate process, so the record is polled for up to 100 waits of
            // 100 ms, ten seconds in all.
            for (int wait = 0; wait < 100 && !File.Exists(record); wait++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(Path.Combine(sample, "Grid2008.csproj"), File.ReadAllText(record));
        }

        [Fact]
        public void Vs2002WithoutItsToolsVariableCannotLaunch()
        {
            // With both tools variables cleared, RunValid is expected false after setting VS70 and
            // again after VS71.
            Environment.SetEnvironmentVariable("VSCOMNTOOLS", null);
            Environment.SetEnvironmentVariable("VS71COMNTOOLS", null);
            using (MainRibbonForm form = new MainRibbonForm())
            {
                object vsEnv = Get(Get(form, "_loader"), "vsEnv");
                vsEnv.GetType().GetProperty("VS70").SetValue(vsEnv, true); // -v7.0
                Assert.False((bool)vsEnv.GetType().GetProperty("RunValid").GetValue(vsEnv));
                vsEnv.GetType().GetProperty("VS71").SetValue(vsEnv, true); // -v7
                Assert.False((bool)vsEnv.GetType().GetProperty("RunValid").GetValue(vsEnv));
            }
        }
    }
}
