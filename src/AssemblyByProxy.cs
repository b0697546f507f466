using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace SampleExplorer
{
    /// <summary>
    /// Reads the references of assembly files in a separate AppDomain, so that no assembly file
    /// stays loaded in the program once this object is disposed.
    /// </summary>
    class AssemblyByProxy : IDisposable
    {
        private AppDomain _domain;
        private readonly ReferenceReader _reader;

        public AssemblyByProxy()
        {
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            _domain = AppDomain.CreateDomain("AssemblyByProxy", null, setup);
            _reader = (ReferenceReader)_domain.CreateInstanceAndUnwrap(typeof(ReferenceReader).Assembly.FullName, typeof(ReferenceReader).FullName);
        }

        /// <summary>
        /// Returns the names of the assemblies that asmPath references and that start with
        /// prefix, joined by ';', or null when asmPath is not an assembly file.
        /// </summary>
        public string GetAssemblyReferenceNames(string asmPath, string prefix, bool fullNames)
        {
            if (asmPath == null || asmPath.Length == 0 || !File.Exists(asmPath))
            {
                return null;
            }
            return _reader.GetReferenceNames(asmPath, prefix, fullNames);
        }

        public void Dispose()
        {
            if (_domain != null)
            {
                AppDomain.Unload(_domain);
                _domain = null;
            }
        }

        //--------------------------------------------------------------------------------
        // The worker that lives in the separate domain.
        //
        internal class ReferenceReader : MarshalByRefObject
        {
            public string GetReferenceNames(string asmPath, string prefix, bool fullNames)
            {
                Assembly asm;
                try
                {
                    asm = Assembly.ReflectionOnlyLoadFrom(asmPath);
                }
                catch (BadImageFormatException)
                {
                    return null;
                }
                StringBuilder names = new StringBuilder();
                foreach (AssemblyName name in asm.GetReferencedAssemblies())
                {
                    if (name.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    {
                        if (names.Length > 0)
                        {
                            names.Append(';');
                        }
                        names.Append(fullNames ? name.FullName : name.Name);
                    }
                }
                return names.ToString();
            }
        }
    }
}
