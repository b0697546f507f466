using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using Microsoft.CSharp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SampleExplorer.Tests
{
    /// <summary>
    /// Makes sample folders, a devenv and assemblies in temporary folders, and reaches the
    /// program's private members.
    /// </summary>
    static class SampleTree
    {
        public const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "SampleExplorer.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Makes a sample folder with a readme titled title, the given (empty) project files and,
        /// where asked, a screenshot.
        /// </summary>
        public static string Sample(string root, string folder, string title, bool screenshot, params string[] projects)
        {
            string path = Path.Combine(root, folder);
            Directory.CreateDirectory(path);
            File.WriteAllLines(Path.Combine(path, "readme.txt"), new string[] { title, "-----", "First line.", "joined.", "", " Indented.", "End." });
            foreach (string project in projects)
            {
                File.WriteAllText(Path.Combine(path, project), "");
            }
            if (screenshot)
            {
                using (Bitmap image = new Bitmap(8, 6))
                {
                    image.Save(Path.Combine(path, "screenshot.png"), ImageFormat.Png);
                }
            }
            return path;
        }

        /// <summary>
        /// Points VS90COMNTOOLS at a devenv that writes the file it is asked to open into record.
        /// </summary>
        public static void UseDevenv(string record)
        {
            string vs = NewFolder();
            string ide = Path.Combine(vs, "Common7", "IDE");
            Directory.CreateDirectory(ide);
            string devenv = Path.Combine(ide, "devenv.exe");
            File.WriteAllText(devenv, "#!/bin/sh\nprintf '%s' \"$1\" > '" + record + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x " + devenv).WaitForExit();
            Environment.SetEnvironmentVariable("VS90COMNTOOLS", Path.Combine(vs, "Common7") + "/Tools\\");
        }

        /// <summary>
        /// Compiles C1.Web.name.dll into folder with the given file version; its class holds a
        /// field of the class of C1.Web.reference.dll, in the same folder, where one is named.
        /// </summary>
        public static void CompileC1(string folder, string name, string version, string reference)
        {
            Directory.CreateDirectory(folder);
            CompilerParameters options = new CompilerParameters();
            options.OutputAssembly = Path.Combine(folder, "C1.Web." + name + ".dll");
            string field = "";
            if (reference != null)
            {
                options.ReferencedAssemblies.Add(Path.Combine(folder, "C1.Web." + reference + ".dll"));
                field = "public C1.Web." + reference + ".Part Next;";
            }
            string source = "[assembly: System.Reflection.AssemblyFileVersion(\"" + version + "\")]\n"
                + "namespace C1.Web." + name + " { public class Part { " + field + " } }";
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options, source);
            Assert.Empty(results.Errors);
        }

        public static object Get(object target, string field)
        {
            return target.GetType().GetField(field, Members).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, Members).SetValue(target, value);
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, Members).Invoke(target, args);
        }
    }
}
