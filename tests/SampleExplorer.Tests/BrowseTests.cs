/*
 * Drives a real MainRibbonForm through SampleTree's reflection helpers. Each test builds sample
 * folders in a fresh temporary folder, calls the loader's ProcessDirectory on them, rebuilds the
 * list with _fillList, and checks the list text, the selected sample's display or the project path
 * stored in the table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Xunit;
using static SampleExplorer.Tests.SampleTree;

namespace SampleExplorer.Tests
{
    /// <summary>
    /// Jobs 1 to 3: browse samples, read one, pick the project for the IDE version.
    /// </summary>
    public class BrowseTests
    {
        /// <summary>
        /// Sorted ordinally so the assertions do not depend on the order in which the loader added
        /// rows.
        /// </summary>
        private static List<string> _lines(MainRibbonForm form)
        {
            Call(form, "_fillList");
            List<string> lines = new List<string>();
            foreach (object line in ((ListBox)Get(form, "_sampleList")).Items)
            {
                lines.Add(line.ToString());
            }
            lines.Sort(StringComparer.Ordinal);
            return lines;
        }

        /// <summary>
        /// Of the first five samples only two lines are expected. Chart has no screenshot and
        /// NoReadme loses its readme, while the two Shared folders share a title and are expected
        /// as one line naming both languages.
        /// </summary>
        [Fact]
        public void BrowsingListsOneLinePerTitleAndNeedsScreenshotsUnlessNi()
        {
            string root = NewFolder();
            Sample(root, "Grid", "Grid Demo", true, "Grid2008.csproj");
            Sample(root, "Chart", "Chart Demo", false, "Chart2008.vbproj");
            Sample(root, Path.Combine("Shared", "One"), "Shared Title", true, "One2008.csproj");
            Sample(root, Path.Combine("Shared", "Two"), "Shared Title", true, "Two2008.vbproj");
            Sample(root, "NoReadme", "", true, "Other2008.csproj");
            File.Delete(Path.Combine(root, "NoReadme", "readme.txt"));
            using (MainRibbonForm form = new MainRibbonForm())
            {
                object loader = Get(form, "_loader");
                Call(loader, "ProcessDirectory", root);
                Assert.Equal(new string[] { "Grid Demo (CS)", "Shared Title (CS) (VB)" }, _lines(form));

                // With screenshots no longer required, Chart alone is processed; Contains is used
                // because the earlier lines remain in the table.
                Set(loader, "_imageRequired", false); // -ni
                Call(loader, "ProcessDirectory", Path.Combine(root, "Chart"));
                Assert.Contains("Chart Demo (VB)", _lines(form));
            }
        }

        [Fact]
        public void SelectingALineShowsItsReadmeAndScreenshotAndEnablesItsLanguage()
        {
            string root = NewFolder();
            Sample(root, "Grid", "Grid Demo", true, "Grid2008.csproj");
            using (MainRibbonForm form = new MainRibbonForm())
            {
                Call(Get(form, "_loader"), "ProcessDirectory", root);
                // The list must be filled before selecting, since setting SelectedIndex raises
                // SelectedIndexChanged, which fills the readme, picture and buttons.
                _lines(form);
                ((ListBox)Get(form, "_sampleList")).SelectedIndex = 0;

                string nl = Environment.NewLine;
                // Traced from Sample's readme lines: the title and dashed line are dropped, "First
                // line." and "joined." run together, the empty line becomes a blank line and the
                // leading space of " Indented." survives.
                Assert.Equal("First line.joined." + nl + nl + " Indented." + nl + "End.", ((TextBox)Get(form, "_readme")).Text);
                Assert.NotNull(((PictureBox)Get(form, "_screenshot")).Image);
                Assert.True(((Button)Get(form, "_csButton")).Enabled);
                Assert.False(((Button)Get(form, "_vbButton")).Enabled);
            }
        }

        [Theory]
        [InlineData("VS80", null, "Demo2005.csproj|Demo2008.csproj", "Demo2005.csproj")]    // the year's own project
        [InlineData("VS90", "*", "Demo.csproj|Demo2005.csproj|Demo2008.csproj", "Demo2008.csproj")]
        [InlineData("VS100", "*", "Demo2005.csproj|Demo2008.csproj", "Demo2008.csproj")]   // falls back a year at a time
        [InlineData("VS71", "*", "Demo.csproj|Demo2008.csproj", "Demo.csproj")]           // the one untagged file
        [InlineData("VS71", "*", "Demo.csproj|Other.csproj", null)]                       // two untagged files
        [InlineData("VS90", "^*2008*", "Demo2005.csproj|Demo2008.csproj", "Demo2005.csproj")]
        [InlineData("VS90", null, "Demo2005.csproj|Demo2008.sln|Page.cs", "Demo2008.sln")] // a solution when no project fits
        public void ProjectIsChosenForTheIdeVersion(string version, string template, string files, string chosen)
        {
            string root = NewFolder();
            Sample(root, "Demo", "Demo", false, files.Split('|'));
            using (MainRibbonForm form = new MainRibbonForm())
            {
                object loader = Get(form, "_loader");
                // A fresh instance of the loader's own vsEnv type, so only the version property
                // set next is true.
                object vsEnv = Activator.CreateInstance(Get(loader, "vsEnv").GetType());
                vsEnv.GetType().GetProperty(version).SetValue(vsEnv, true);
                Set(loader, "vsEnv", vsEnv);
                Set(loader, "_fileprojecttemplate", template);
                // No screenshots are made for these samples, so images must not be required for a
                // row to appear.
                Set(loader, "_imageRequired", false);
                Call(loader, "ProcessDirectory", root);

                DataTable table = (DataTable)Get(form, "_table");
                // A null chosen means no file fits and no row is expected; otherwise one row is
                // expected, whose CSProjFile is the chosen file's full path.
                Assert.Equal(chosen == null ? 0 : 1, table.Rows.Count);
                if (chosen != null)
                {
                    Assert.Equal(Path.Combine(root, "Demo", chosen), (string)table.Rows[0]["CSProjFile"]);
                }
            }
        }
    }
}
