/*
 * Tests that a web sample gets C1.Web assemblies in its Bin folder. A temporary registry under
 * MONO_REGISTRY_PATH lists a folder of compiled C1.Web.A, B and C. Samples name A directly or
 * through licenses.licx and web.config, and the tests read back each Bin file's version after
 * Launch or a direct PrepEnv call.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;
using static SampleExplorer.Tests.SampleTree;

namespace SampleExplorer.Tests
{
    /// <summary>
    /// Job 5: opening a web sample copies the C1. assemblies it uses into its Bin folder.
    /// </summary>
    public class WebSampleTests
    {
        private static readonly string _registered = RegisterC1Folder();

        /// <summary>
        /// Registers, in a temporary MONO_REGISTRY_PATH, a folder with C1.Web.A, B and C at file
        /// version 1.2.3.4, where A references B and B references C.
        /// </summary>
        private static string RegisterC1Folder()
        {
            string root = NewFolder();
            // Set before the Registry call below, so the key is written under the temporary path.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(root, "registry"));
            string folder = Path.Combine(root, "c1");
            // Compiled C, then B, then A, because each compile references the previous assembly's
            // file in the same folder.
            CompileC1(folder, "C", "1.2.3.4", null);
            CompileC1(folder, "B", "1.2.3.4", "C");
            CompileC1(folder, "A", "1.2.3.4", "B");
            RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\.NETFramework\\AssemblyFolders\\SampleExplorer.Tests");
            key.SetValue("", folder + "\\");
            key.Close();
            return folder;
        }

        private static string WebSample(string root, string name, string directives)
        {
            string sample = Sample(root, name, name, true, name + "2008.sln");
            File.WriteAllText(Path.Combine(sample, "Default.aspx"), "<%@ Page Language=\"C#\" %>\n" + directives + "\n<html></html>\n");
            File.WriteAllText(Path.Combine(sample, "Default.aspx.cs"), "");
            return sample;
        }

        private static string BinVersion(string sample, string name)
        {
            string path = Path.Combine(sample, "Bin", "C1.Web." + name + ".dll");
            return File.Exists(path) ? FileVersionInfo.GetVersionInfo(path).FileVersion : null;
        }

        /// <summary>
        /// Two samples register only C1.Web.A. Launching each is expected to put A and, through the
        /// reference chain, B and C into each Bin, not just the first.
        /// </summary>
        [Fact]
        public void OpeningWebSamplesCopiesTheWholeChainIntoEachBin()
        {
            string root = NewFolder();
            string register = "<%@ Register Assembly=\"C1.Web.A\" Namespace=\"C1.Web.A\" TagPrefix=\"c1\" %>";
            string first = WebSample(root, "First", register);
            string second = WebSample(root, "Second", register);
            // Launch is given a devenv to run; the record file is not checked here.
            UseDevenv(Path.Combine(root, "opened.txt"));
            using (MainRibbonForm form = new MainRibbonForm())
            {
                SampleLoader loader = (SampleLoader)Get(form, "_loader");
                Call(loader, "ProcessDirectory", root);
                foreach (DataRow row in ((DataTable)Get(form, "_table")).Rows)
                {
                    loader.Launch((string)row["CSProjFile"]);
                }
            }
            foreach (string sample in new string[] { first, second })
            {
                Assert.Equal("1.2.3.4", BinVersion(sample, "A"));
                Assert.Equal("1.2.3.4", BinVersion(sample, "B"));
                Assert.Equal("1.2.3.4", BinVersion(sample, "C"));
            }
        }

        [Fact]
        public void NamesComeFromLicxAndWebConfigAndAHigherBinVersionIsKept()
        {
            string sample = WebSample(NewFolder(), "Site", "");
            File.WriteAllText(Path.Combine(sample, "licenses.licx"), "C1.Web.B.Part, C1.Web.B\n");
            File.WriteAllText(Path.Combine(sample, "web.config"), "<configuration><appSettings><add key=\"SampleExplorerAssemblies\" value=\"C1.Web.A\" /></appSettings></configuration>");
            CompileC1(Path.Combine(sample, "Bin"), "A", "9.0.0.0", null);
            CompileC1(Path.Combine(sample, "Bin"), "B", "0.5.0.0", null);

            // PrepEnv is static and is called directly with the solution path and the version
            // string "90", without a form or launch.
            typeof(SampleLoader).GetMethod("PrepEnv", Members).Invoke(null, new object[] { Path.Combine(sample, "Site2008.sln"), "90" });

            Assert.Equal("9.0.0.0", BinVersion(sample, "A"));
            Assert.Equal("1.2.3.4", BinVersion(sample, "B"));
            Assert.Equal("1.2.3.4", BinVersion(sample, "C"));
        }
    }
}
