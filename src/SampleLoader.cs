/*
 * Scans folders named on the command line, or the current folder, for sample projects. Each folder
 * that holds a project or solution file, a readme.txt and, unless -ni is given, a screenshot.png
 * becomes a row of the form's DataTable. The constructor reads the arguments in order: it sets IDE
 * revision flags on a VSEnvironment and processes each directory argument as soon as it is met, so
 * ProcessDirectory recurses until a SampleEntry reports IsEntry and LoadSampleInTable merges that
 * entry into the table by name. Launch passes a path to VSEnvironment, which first calls PrepEnv
 * through a delegate; for web-site solutions PrepEnv gathers "C1."-prefixed assembly names into a
 * C1AssemblyList, follows their references, finds the DLLs through AssemblyLocator's registry
 * folder lists and copies them into Bin. Located assemblies are cached in a static table that
 * every C1AssemblyList shares.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.IO;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

namespace SampleExplorer
{
    /// <summary>
    /// SampleLoader class is used to find the sample files in a given folder
    /// and load the respective information to the MainForm.
    /// </summary>
    partial class SampleLoader
    {
        /// <summary>
        /// Form whose caption is set from the -t argument, or from the last folder name when no
        /// caption was given.
        /// </summary>
        private readonly MainRibbonForm _form;
        private readonly DataTable _table;
        /// <summary>
        /// File-name root taken from -f. While it is null, ProcessDirectory builds the pattern from
        /// the IDE version. A leading ^ makes SampleEntry treat it as an exclusion pattern.
        /// </summary>
        private string _fileprojecttemplate;
        /// <summary>
        /// Cleared by -ni. While it is true, a folder without screenshot.png never becomes an
        /// entry.
        /// </summary>
        private bool _imageRequired = true;
        /// <summary>
        /// Replaced by the text after -t. It stays "Product" when no -t argument is given.
        /// </summary>
        private string _title = "Product";

        public string Title
        {
            get { return _title; }
        }

        //--------------------------------------------------------------------------------
        //--------------------------------------------------------------------------------
        #region ** Delegates and classes
        public delegate void PrepDevenvHandler(string arg, string vsRev);

        /// <summary>
        /// Text with optional row indexes for a C# and a VB entry. ToString appends " (CS)" and/or
        /// " (VB)" for each index that is zero or more. For example, text Grid with csrow 3 and
        /// vbrow -1 gives "Grid (CS)".
        /// </summary>
        public class ListLine
        {
            public string text = "";
            public int csrow = -1;
            public int vbrow = -1;

            public ListLine(string txt)
            {
                text = txt;
            }

            public override string ToString()
            {
                string rt = text;
                if (csrow >= 0)
                {
                    rt += " (CS)";
                }
                if (vbrow >= 0)
                {
                    rt += " (VB)";
                }
                return rt;
            }
        }

        public partial class AssemblyLocator
        {
            /// <summary>
            /// Folder lists read from the registry, one per IDE generation. _init fills them and
            /// GetAssemblyPath reads them. Null means the list has not been read yet, or that
            /// GetKeyDirectories found no key.
            /// </summary>
            private string[] vs70;
            private string[] vs71;
            private string[] vs80;
            private string[] vs100;

            /// <summary>
            /// Reads the folders listed under an HKLM key. A 64-bit process sees only the native
            /// registry view, so the same key under Wow6432Node is read as well and the two lists
            /// are merged. Returns null when neither key exists.
            /// </summary>
            private string[] GetKeyDirectories(string asmFolder)
            {
                string[] dList = null;
                // 32-bit Windows or WOW64/32-bit app
                RegistryKey k32 = Registry.LocalMachine.OpenSubKey(asmFolder);

                if (k32 != null)
                {
                    dList = _getKeyDirs(k32);
                    k32.Close();
                    k32 = null;
                }
                // WOW64/64-bit app
                if (IntPtr.Size == 8)
                {
                    // Example: SOFTWARE\X becomes SOFTWARE\Wow6432Node\X. Replace acts on every
                    // occurrence of the text, and the key paths used here contain it once.
                    string wasmFolder = asmFolder.Replace("SOFTWARE", "SOFTWARE\\Wow6432Node");
                    string[] wdList = null;
                    k32 = Registry.LocalMachine.OpenSubKey(wasmFolder);

                    if (k32 != null)
                    {
                        wdList = _getKeyDirs(k32);
                        k32.Close();
                        k32 = null;
                    }
                    // When only one view has the key, its list is used as read, without
                    // lowercasing.
                    if (dList == null)
                    {
                        dList = wdList;
                    }
                    else if (wdList != null)
                    {
                        // Both lists are merged in lowercase, so a folder present in both views
                        // appears once. For example, C:\Lib\ and c:\lib\ collapse to c:\lib\.
                        List<string> all = new List<string>();
                        string lowpath;
                        foreach (string path in dList)
                        {
                            lowpath = path.ToLower();
                            if (!all.Contains(lowpath))
                            {
                                all.Add(lowpath);
                            }
                        }
                        foreach (string path in wdList)
                        {
                            lowpath = path.ToLower();
                            if (!all.Contains(lowpath))
                            {
                                all.Add(lowpath);
                            }
                        }
                        dList = all.ToArray();
                    }
                }
                return dList;
            }
            /// <summary>
            /// Returns an empty array, never null, when the key has no subkeys with a non-empty
            /// default value.
            /// </summary>
            private string[] _getKeyDirs(RegistryKey key)
            {
                // Each subkey of an AssemblyFolders key holds a folder as its default value.
                List<string> dirs = new List<string>();
                foreach (string name in key.GetSubKeyNames())
                {
                    // A subkey that cannot be opened is skipped.
                    RegistryKey subKey = key.OpenSubKey(name);
                    if (subKey != null)
                    {
                        string dir = subKey.GetValue("") as string;
                        subKey.Close();
                        if (dir != null && dir.Length > 0)
                        {
                            dirs.Add(dir);
                        }
                    }
                }
                return dirs.ToArray();
            }
            /// <summary>
            /// Collects the AssemblyFoldersEx folders for each framework version key in turn and
            /// keeps the first occurrence of each path. List.Contains compares exactly here, while
            /// the merge in GetKeyDirectories compares in lowercase.
            /// </summary>
            private string[] GetMultipleKeyDirectories(string[] versionKeys)
            {
                List<string> dirs = new List<string>();
                string regFolderTempl = "SOFTWARE\\Microsoft\\.NETFramework\\!!keyval!!\\AssemblyFoldersEx";
                string[] keyDirs;

                foreach (string nextKey in versionKeys)
                {
                    // Example: "v4.0" gives
                    // SOFTWARE\Microsoft\.NETFramework\v4.0\AssemblyFoldersEx.
                    keyDirs = GetKeyDirectories(regFolderTempl.Replace("!!keyval!!", nextKey));
                    if (keyDirs != null && keyDirs.Length > 0)
                    {
                        foreach (string path in keyDirs)
                        {
                            if(!dirs.Contains(path))
                            {
                                dirs.Add(path);
                            }
                        }
                    }
                }
                return dirs.ToArray();
            }
            /// <summary>
            /// Fills only the lists that are still null. Calling it again after the lists are
            /// cleared re-reads the registry; otherwise a locator keeps its first reading.
            /// </summary>
            private void _init()
            {
                if (vs70 == null)
                {
                    vs70 = GetKeyDirectories("SOFTWARE\\Microsoft\\.NETFramework\\AssemblyFolders");
                }
                if (vs71 == null)
                {
                    vs71 = GetKeyDirectories("SOFTWARE\\Microsoft\\VisualStudio\\7.1\\AssemblyFolders");
                }
                if (vs80 == null)
                {
                    vs80 = GetKeyDirectories("SOFTWARE\\Microsoft\\.NETFramework\\v2.0.50727\\AssemblyFoldersEx");
                }
                if (vs100 == null)
                {
                    // vs100 merges the folders of three framework keys, while each of the other
                    // lists comes from a single key.
                    vs100 = GetMultipleKeyDirectories(new string[] { "v2.0.50727", "v4.0", "v4.0.30319" });
                }
            }

            public AssemblyLocator()
            {
                _init();
            }

            public AssemblyLocator(string fileFilter)
            {
                _fileFilter = fileFilter;
                _init();
            }

            private string _fileFilter;
            public string FileFilter
            {
                get
                {
                    return _fileFilter;
                }
                set
                {
                    // The cached folder lists are cleared and read again.
                    vs70 = vs71 = vs80 = vs100 = null;
                    _init();
                    _fileFilter = value;
                }
            }

            /// <summary>
            /// One DLL that was found: its path, file version and last write time. GetAssemblyPath
            /// compares these with IsGreater.
            /// </summary>
            private class asmdata
            {
                private string _path;
                private Version _version;
                private DateTime _ftime = DateTime.MinValue;

                public asmdata(string path, Version v, DateTime ftime)
                {
                    _path = path;
                    _version = v;
                    _ftime = ftime;
                }

                public bool IsGreater(asmdata other)
                {
                    return (Version > other.Version || (Version == other.Version && _ftime > other._ftime));
                }

                public string Path
                {
                    get { return _path; }
                }

                public Version Version
                {
                    get { return _version; }
                }

                public DateTime FileTime
                {
                    get { return _ftime; }
                }
            }

            /// <summary>
            /// Looks for asmName + ".dll" in each folder and adds every hit to pathTable, keyed by
            /// its upper-case path. A folder reached through several keys is therefore counted
            /// once, and the first entry is kept. The name is appended directly, so a folder
            /// matches only when its stored value ends with a separator: C:\Lib\ plus C1.Foo gives
            /// C:\Lib\C1.Foo.dll.
            /// </summary>
            private void _getPaths(string asmName, string[] dirList, Hashtable pathTable)
            {
                // A null or empty input leaves the table untouched.
                if(asmName == null || dirList == null || dirList.Length == 0 || pathTable == null)
                {
                    return;
                }
                string asmPath;
                FileVersionInfo asmFVI;
                Version asmVersion;
                string ucasePath;
                

                foreach (string asmLoc in dirList)
                {
                    asmPath = asmLoc + asmName + ".dll";
                    if (File.Exists(asmPath))
                    {
                        asmFVI = FileVersionInfo.GetVersionInfo(asmPath);
                        asmVersion = null;
                        if (asmFVI == null)
                        {
                            asmVersion = new Version(0, 0, 0, 0);
                        }
                        else
                        {
                            asmVersion = new Version(asmFVI.FileMajorPart, asmFVI.FileMinorPart, asmFVI.FileBuildPart, asmFVI.FilePrivatePart);
                        }
                        ucasePath = asmPath.ToUpper(); // because registry is case-insensitive
                        if (!pathTable.ContainsKey(ucasePath))
                        {
                            pathTable.Add(ucasePath, new asmdata(asmPath, asmVersion, File.GetLastWriteTime(asmPath)));
                        }
                    }
                }
            }

            /// <summary>
            /// Searches the folder lists that belong to the given revision and returns the path of
            /// the best match, by version first and then by write time. Returns null for a null or
            /// empty name, and an empty string when nothing is found or when the revision is not
            /// 70, 71, 80, 90 or 100.
            /// </summary>
            public string GetAssemblyPath(string asmName, string vsRev)
            {
                if (asmName == null || asmName.Length == 0)
                {
                    return null;
                }
                string asmPath = "";
                Hashtable pathTable = new Hashtable();

                // Which lists are searched: "100" searches vs100 only; "80" and "90" search vs80,
                // vs71 and vs70; "71" searches vs71 and vs70; "70" searches vs70 only.
                if (vsRev == "100")
                {
                    if (vs100 != null)
                    {
                        _getPaths(asmName, vs100, pathTable);
                    }
                }
                if (vsRev == "80" || vsRev == "90")
                {
                    if (vs80 != null)
                    {
                        _getPaths(asmName, vs80, pathTable);
                    }
                }
                if (vsRev == "71" || vsRev == "80" || vsRev == "90")
                {
                    if (vs71 != null)
                    {
                        _getPaths(asmName, vs71, pathTable);
                    }
                }
                if (vsRev == "70" || vsRev == "71" || vsRev == "80" || vsRev == "90")
                {
                    if (vs70 != null)
                    {
                        _getPaths(asmName, vs70, pathTable);
                    }
                }

                if (pathTable.Count > 0)
                {
                   asmdata asmData = null;
                    // Hashtable order is arbitrary. The maximum found by IsGreater does not depend
                    // on that order, except between candidates with exactly the same version and
                    // time.
                    foreach (asmdata candidate in pathTable.Values)
                    {
                        if (asmData == null || candidate.IsGreater(asmData))
                        {
                            asmData = candidate;
                        }
                    }
                    if(asmData != null)
                    {
                        asmPath = asmData.Path;
                    }
                }
                return asmPath;
            }
        }

        /// <summary>
        /// Set of "C1."-prefixed assembly names needed by one web-site sample, keyed by upper-case
        /// name. LoadAspx, LoadLicx and LoadWebConfig gather the names; GetSources then locates
        /// each DLL and follows its references; SaveToBin copies the results. Entries are shared
        /// through a static cache, so each assembly is located and inspected once per process.
        /// </summary>
        public class C1AssemblyList
        {
            #region ** static stuff
            public const string C1Start = "C1.";
            /// <summary>
            /// Shared by all instances and created by the first constructor call. Keys are
            /// upper-case names, and the values are the same c1AssemblyInfo objects that the local
            /// lists hold.
            /// </summary>
            private static Hashtable globalAssemblyList = null;
            /// <summary>
            /// Created once for the type, so its registry folder lists are read when the type is
            /// initialized and then reused.
            /// </summary>
            private static AssemblyLocator asmLocator = new AssemblyLocator("C1.*.dll");
            #endregion

            /// <summary>
            /// This instance's names. GetSources may replace a value here with the cached object
            /// for the same key.
            /// </summary>
            private Hashtable localAssemblyList = new Hashtable();

            public C1AssemblyList()
            {
                if (globalAssemblyList == null)
                {
                    globalAssemblyList = new Hashtable();
                }
            }

            /// <summary>
            /// Reads only each page's header. Lines are scanned until the first one that starts
            /// with &lt; but not with &lt;%@, so only the directives above the markup are examined.
            /// A directive containing Assembly= whose value starts with C1. adds that name to the
            /// list.
            /// </summary>
            public void LoadAspx(FileInfo[] fis)
            {
                StreamReader sr;
                bool contentFound;
                string line;
                int index;
                string[] nameparts;
                foreach (FileInfo fi in fis)
                {
                    sr = fi.OpenText();
                    contentFound = false;
                    while (!contentFound && !sr.EndOfStream)
                    {
                        line = sr.ReadLine();
                        if (line != null)
                        {
                            line = line.Trim(); // remove leading/trailing white-space
                        }
                        if (line.Length > 0)
                        {
                            if (line[0] == '<' && !line.StartsWith("<%@"))
                            {
                                contentFound = true;
                            }
                            else
                            {
                                index = line.IndexOf("Assembly=", 0, StringComparison.OrdinalIgnoreCase);
                                if (index >= 0)
                                {
                                    line = line.Substring(index);
                                    // Example: Assembly="C1.Foo" Namespace="N" is split on =,
                                    // quotes, blanks and commas into Assembly, C1.Foo, Namespace
                                    // and N. Because the substring starts at Assembly=, the name
                                    // is always the second part.
                                    nameparts = line.Split("=\" \t\r\n,".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                    if (nameparts.Length > 1 && nameparts[1].StartsWith(C1Start, StringComparison.OrdinalIgnoreCase))
                                    {
                                        string keyName = nameparts[1].ToUpper();
                                        // Keys are upper case, so references to one assembly with
                                        // different casing are kept once, and the first spelling
                                        // becomes the Name.
                                        if (!localAssemblyList.ContainsKey(keyName))
                                        {
                                            localAssemblyList.Add(keyName, new c1AssemblyInfo(nameparts[1]));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    sr.Close();
                }
            }

            /// <summary>
            /// Each licenses.licx line that starts with C1. is split on commas and spaces, and the
            /// second part is taken as the assembly name. Example: C1.Foo.Bar, C1.Foo gives C1.Foo.
            /// A missing file adds nothing.
            /// </summary>
            public void LoadLicx(string licxPath)
            {
                if (File.Exists(licxPath))
                {
                    StreamReader reader = File.OpenText(licxPath);
                    if (reader != null)
                    {
                        string line;
                        while (!reader.EndOfStream)
                        {
                            line = reader.ReadLine();
                            if (line != null && line.Length > 0 && line.StartsWith(C1Start, StringComparison.OrdinalIgnoreCase))
                            {
                                string[] parts = line.Split(", ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                if (parts.Length > 1)
                                {
                                    string keyName = parts[1].ToUpper();
                                    if (!localAssemblyList.ContainsKey(keyName))
                                    {
                                        localAssemblyList.Add(keyName, new c1AssemblyInfo(parts[1]));
                                    }
                                }
                            }
                        }
                        reader.Close();
                    }
                }
            }

            /// <summary>
            /// Joins the values of every appSettings add element whose key starts with
            /// SampleExplorerAssemblies, then splits the result on semicolons. Example: values
            /// "A;B" and "C" give A, B and C. Returns null when the file has no appSettings
            /// element, has several, or has no such value. Only add elements with exactly two
            /// attributes are examined.
            /// </summary>
            private string[] GetSampleExplorerAssemblies(string fname)
            {
                string[] asmNames = null;
                if (fname != null)
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver set, external DTDs and entities are not fetched while the
                    // document loads.
                    doc.XmlResolver = null;
                    doc.Load(fname);
                    XmlNodeList nlist = doc.GetElementsByTagName("appSettings");
                    if (nlist.Count == 1 && nlist[0].HasChildNodes)
                    {
                        nlist = nlist[0].ChildNodes;
                        StringBuilder sbnames = new StringBuilder();
                        XmlAttribute attr;
                        string attrValue;
                        foreach (XmlNode n in nlist)
                        {
                            if (n.Name == "add" && n.Attributes.Count == 2)
                            {
                                attr = n.Attributes["key"];
                                if (attr != null && attr.Value.StartsWith("SampleExplorerAssemblies"))
                                {
                                    attr = n.Attributes["value"];
                                    if (attr != null)
                                    {
                                        attrValue = attr.Value;
                                        if (attrValue != null && attrValue.Length > 0)
                                        {
                                            if (sbnames.Length > 0) sbnames.Append(";");
                                            sbnames.Append(attrValue);
                                        }
                                    }
                                }
                            }
                        }
                        if (sbnames.Length > 0)
                        {
                            asmNames = sbnames.ToString().Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        }
                    }
                }
                return asmNames;
            }

            /// <summary>
            /// Names from web.config are added without checking for the C1. prefix. Any load or
            /// parse error is swallowed and leaves the list as it was.
            /// </summary>
            public void LoadWebConfig(string webconfigPath)
            {
                if (File.Exists(webconfigPath))
                {
                    string[] asmNames = null;
                    try
                    {
                        asmNames = GetSampleExplorerAssemblies(webconfigPath);
                    }
                    catch { asmNames = null; }
                    if (asmNames != null && asmNames.Length > 0)
                    {
                        string upperAsmName;
                        foreach (string str in asmNames)
                        {
                            upperAsmName = str.ToUpper();
                            if (!localAssemblyList.ContainsKey(upperAsmName))
                            {
                                localAssemblyList.Add(upperAsmName, new c1AssemblyInfo(str));
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Path holds the located DLL, or an empty string if none was found. References holds
            /// the upper-case names of referenced assemblies: it is null until the entry is
            /// inspected, and an empty array once an inspection has found none.
            /// </summary>
            public class c1AssemblyInfo
            {
                private string _asmName;
                private string _asmPath;
                private string[] _references;

                public c1AssemblyInfo(string asmName)
                {
                    _asmName = asmName;
                }

                public string Name
                {
                    get { return _asmName; }
                    set { _asmName = value; }
                }

                public string Path
                {
                    get { return _asmPath; }
                    set { _asmPath = value; }
                }

                public string[] References
                {
                    get { return _references; }
                    set { _references = value; }
                }
            }

            public int Count
            {
                get { return localAssemblyList.Count; }
            }

            /// <summary>
            /// One pass of reference discovery. The values are first copied into an array because
            /// entries are added to the Hashtable inside the loop, and a Hashtable enumerator fails
            /// after its table changes. Each entry not yet inspected is read for its references;
            /// each entry already inspected only copies its known references in from the cache.
            /// </summary>
            private bool _resolvingReferences(AssemblyByProxy asmByProxy, string vsRev)
            {
                int startCount = localAssemblyList.Count;
                object[] values = new object[localAssemblyList.Values.Count];
                localAssemblyList.Values.CopyTo(values, 0);
                c1AssemblyInfo valObj;
                string valStr;
                string[] parts;
                string[] upperParts;
                c1AssemblyInfo newInfo;
                string uName;
                foreach (object val in values)
                {
                    valObj = val as c1AssemblyInfo;
                    if (valObj != null)
                    {
                        if (valObj.References == null)
                        {
                            // The returned string is treated as a semicolon-separated list of
                            // names and stored on the entry, so other lists that share this entry
                            // reuse it.
                            valStr = asmByProxy.GetAssemblyReferenceNames(valObj.Path, C1Start, false);
                            if (valStr != null && valStr.Length > 0)
                            {
                                parts = valStr.Split(";".ToCharArray());
                                upperParts = new string[parts.Length];
                                // The array is stored on the entry before it is filled; the loop
                                // below writes into that same array object.
                                valObj.References = upperParts;
                                for (int i = 0; i < parts.Length; i++)
                                {
                                    uName = parts[i].ToUpper();
                                    upperParts[i] = uName;
                                    if (!localAssemblyList.ContainsKey(uName))
                                    {
                                        // A name that is already cached is shared, so its path and
                                        // references are not looked up again.
                                        if (globalAssemblyList.ContainsKey(uName))
                                        {
                                            localAssemblyList[uName] = globalAssemblyList[uName];
                                        }
                                        else
                                        {
                                            newInfo = new c1AssemblyInfo(parts[i]);
                                            newInfo.Path = GetAssemblyPath(newInfo.Name, vsRev);
                                            localAssemblyList.Add(uName, newInfo);
                                            globalAssemblyList.Add(uName, newInfo);
                                        }
                                    }
                                }
                            }
                            if (valObj.References == null)
                            {
                                // An empty array marks the entry as inspected, so later passes
                                // never ask about it again.
                                valObj.References = new string[0];
                            }
                        }
                        else if (valObj.References.Length > 0)
                        {
                            foreach (string key in valObj.References)
                            {
                                if (!localAssemblyList.ContainsKey(key))
                                {
                                    // Every reference name recorded on an entry was already in the
                                    // cache or was added to it when first met, so this lookup
                                    // finds an entry.
                                    localAssemblyList.Add(key, globalAssemblyList[key]);
                                }
                            }
                        }
                    }
                }
                // Any growth of the list counts as progress, cached assemblies included, so the
                // repeat loop in GetSources ends once no new references turn up.
                return localAssemblyList.Count > startCount;
            }

            /// <summary>
            /// First makes every local entry the shared cached object, locating the DLL for names
            /// that are not cached yet. Then it runs reference passes with one proxy until a pass
            /// adds nothing. It must run before SaveToBin, which copies only entries that have a
            /// Path.
            /// </summary>
            public void GetSources(string vsRev)
            {
                object[] keys = new object[localAssemblyList.Keys.Count];
                // The keys are copied because assigning through the indexer during enumeration
                // would invalidate the Hashtable enumerator.
                localAssemblyList.Keys.CopyTo(keys, 0);
                c1AssemblyInfo valObj;
                foreach (object key in keys)
                {
                    valObj = localAssemblyList[key] as c1AssemblyInfo;
                    if (valObj != null)
                    {
                        if (globalAssemblyList.ContainsKey(key))
                        {
                            localAssemblyList[key] = globalAssemblyList[key];
                        }
                        else
                        {
                            valObj.Path = GetAssemblyPath(valObj.Name, vsRev);
                            globalAssemblyList.Add(key, valObj);
                        }
                    }
                }
                // The proxy is disposed only after all passes are done.
                using (AssemblyByProxy asmByProxy = new AssemblyByProxy())
                {
                    do
                    {
                        // keep going until nothing new is added - low overhead since the assemblies never get reloaded.
                    } while (_resolvingReferences(asmByProxy, vsRev));
                }
            }

            private Version _getVersionInfo(string fn)
            {
                Version v = null;
                if (File.Exists(fn))
                {
                    FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(fn);
                    v = new Version(fvi.FileMajorPart, fvi.FileMinorPart, fvi.FileBuildPart, fvi.FilePrivatePart);
                }
                else
                {
                    v = new Version(0, 0, 0, 0);
                }
                return v;
            }

            /// <summary>
            /// Copies only when the destination is missing, has a lower file version, or has the
            /// same version and an older write time. Examples: source 2.1 over destination 2.0
            /// copies; source 2.0 over destination 2.1 does not. A missing source copies nothing.
            /// </summary>
            private void doAssemblyFileCopy(string source, string dest)
            {

                if (File.Exists(source))
                {
                    bool copyFile = true;
                    if (File.Exists(dest))
                    {
                        Version sv = _getVersionInfo(source);
                        Version dv = _getVersionInfo(dest);
                        copyFile = (sv > dv || (sv == dv && File.GetLastWriteTime(source) > File.GetLastWriteTime(dest)));
                    }
                    if (copyFile)
                    {
                        File.Copy(source, dest, true);
                    }
                }
            }
            /// <summary>
            /// Creates binPath when needed and copies each located DLL into it under its own file
            /// name. Entries with no path are skipped.
            /// </summary>
            public void SaveToBin(string binPath)
            {
                if (localAssemblyList.Count > 0)
                {
                    if (!Directory.Exists(binPath))
                    {
                        Directory.CreateDirectory(binPath);
                    }
                    c1AssemblyInfo asmInfo;
                    string path;

                    foreach (object key in localAssemblyList.Keys)
                    {
                        asmInfo = localAssemblyList[key] as c1AssemblyInfo;
                        if (asmInfo != null)
                        {
                            path = asmInfo.Path;
                            if (path != null && path.Length > 0)
                            {
                                // The substring keeps the leading backslash, so binPath must not
                                // end with one. Example: C:\Lib\C1.Foo.dll copied into S\Bin goes
                                // to S\Bin\C1.Foo.dll.
                                doAssemblyFileCopy(path, binPath + path.Substring(path.LastIndexOf("\\")));
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// All lookups go through the single static locator and its cached folder lists.
            /// </summary>
            private string GetAssemblyPath(string asmName, string vsRev)
            {
                return asmLocator.GetAssemblyPath(asmName, vsRev);
            }
        }
        #endregion
        //--------------------------------------------------------------------------------
        //--------------------------------------------------------------------------------
        #region ** private stuff
        class VSEnvironment
        {
            /// <summary>
            /// Called by RunDevenv just before devenv.exe starts. The constructor that takes a
            /// handler sets it.
            /// </summary>
            public PrepDevenvHandler PrepDevenv;
            private string _devenv;
            /// <summary>
            /// Year label built on the first read of IdeVersion. Changing the flags afterwards does
            /// not reset it.
            /// </summary>
            private string _ideversion;
            /// <summary>
            /// Revision flags. Each setter clears the other flags, except that VS70 and VS71 leave
            /// each other alone, so both can be true (as -v7 sets them). If no setter is called,
            /// only _vs90 is true.
            /// </summary>
            private bool _vs70 = false;
            private bool _vs71 = false;
            private bool _vs80 = false;
            private bool _vs90 = true;
            private bool _vs100 = false;

            /// <summary>
            /// Turns the flags into a revision string, checking the oldest revision first, and
            /// passes it to the handler. When no flag is set, the handler is not called.
            /// </summary>
            private void _prepDevEnv(string arg)
            {
                if (PrepDevenv != null)
                {
                    string vsRev = null;
                    if (_vs70)
                    {
                        vsRev = "70";
                    }
                    else if (_vs71)
                    {
                        vsRev = "71";
                    }
                    else if (_vs80)
                    {
                        vsRev = "80";
                    }
                    else if (_vs90)
                    {
                        vsRev = "90";
                    }
                    else if (_vs100)
                    {
                        vsRev = "100";
                    }
                    if (vsRev != null)
                    {
                        PrepDevenv(arg, vsRev);
                    }
                }
            }
            public VSEnvironment()
            {
                _setenv();
            }
            public VSEnvironment(PrepDevenvHandler pdh)
            {
                _setenv();
                PrepDevenv = pdh;
            }
            /// <summary>
            /// Finds devenv.exe through the tools environment variable of the selected revision.
            /// The variable is expected to end in Tools\; that suffix is replaced by
            /// IDE\devenv.exe, and _devenv stays null unless that file exists.
            /// </summary>
            public void _setenv()
            {
                if (_vs100)
                {
                    _devenv = Environment.GetEnvironmentVariable("VS100COMNTOOLS");
                }
                else if (_vs90)
                {
                    _devenv = Environment.GetEnvironmentVariable("VS90COMNTOOLS");
                }
                else if (_vs80)
                {
                    // we now expect to run under VS 2005 and 2008.
                    _devenv = Environment.GetEnvironmentVariable("VS80COMNTOOLS");
                    if (_devenv == null)
                    {
                        _devenv = Environment.GetEnvironmentVariable("VS90COMNTOOLS");
                    }
                }
                else if (_vs70 && _vs71)
                {
                    _devenv = Environment.GetEnvironmentVariable("VS71COMNTOOLS");
                    if (_devenv == null)
                    {
                        //No VS2003, check for VS2002
                        _devenv = Environment.GetEnvironmentVariable("VSCOMNTOOLS");
                        // The 2002 variable may be quoted, so quotes are trimmed when it is set.
                        if (_devenv != null)
                        {
                            _devenv = _devenv.Trim("\"".ToCharArray());
                        }
                    }
                }
                else if (_vs70)
                {
                    _devenv = Environment.GetEnvironmentVariable("VSCOMNTOOLS");
                    if (_devenv != null)
                    {
                        _devenv = _devenv.Trim("\"".ToCharArray());
                    }
                }
                else if (_vs71)
                {
                    _devenv = Environment.GetEnvironmentVariable("VS71COMNTOOLS");
                }

                // Example: X\Tools\ becomes X\IDE\devenv.exe, with the 6 removed characters being
                // Tools\. The check ignores case, and a value without the trailing backslash
                // leaves _devenv null.
                if (_devenv != null && _devenv.ToLower().EndsWith("tools\\"))
                {
                    _devenv = _devenv.Substring(0, _devenv.Length - 6);
                    _devenv += "IDE\\devenv.exe";
                    if (!File.Exists(_devenv))
                    {
                        _devenv = null;
                    }
                }
                else
                {
                    _devenv = null;
                }
            }
            public void RunDevenv(string arg)
            {
                if (_devenv != null)
                {
                    _prepDevEnv(arg);
                    // The argument is wrapped in quotes so that a path containing spaces reaches
                    // devenv.exe as one argument.
                    Process.Start(_devenv, "\"" + arg + "\"");
                }
            }

            /// <summary>
            /// Here the newest set flag wins, the reverse of _prepDevEnv's order. When VS70 and
            /// VS71 are both set, this gives the label of the _vs71 branch.
            /// </summary>
            public string IdeVersion
            {
                get
                {
                    if (_ideversion == null)
                    {
                        if (_vs100)
                        {
                            _ideversion = "2010";
                        }
                        else if (_vs90)
                        {
                            _ideversion = "2008";
                        }
                        else if (_vs80)
                        {
                            _ideversion = "2005";
                        }
                        else if (_vs71)
                        {
                            _ideversion = "2003";
                        }
                        else if (_vs70)
                        {
                            _ideversion = "2002";
                        }
                    }
                    return _ideversion;
                }
            }

            public bool VS70
            {
                get { return _vs70; }
                set
                {
                    _vs70 = value;
                    _vs100 = _vs90 = _vs80 = false;
                    _setenv();
                }
            }
            public bool VS71
            {
                get { return _vs71; }
                set
                {
                    _vs71 = value;
                    _vs100 = _vs90 = _vs80 = false;
                    _setenv();
                }
            }
            public bool VS80
            {
                get { return _vs80; }
                set
                {
                    _vs80 = value;
                    _vs100 = _vs90 = _vs70 = _vs71 = false;
                    _setenv();
                }
            }
            public bool VS90
            {
                get { return _vs90; }
                set
                {
                    _vs90 = value;
                    _vs100 = _vs80 = _vs70 = _vs71 = false;
                    _setenv();
                }
            }
            public bool VS100
            {
                get { return _vs100; }
                set
                {
                    _vs100 = value;
                    _vs90 = _vs80 = _vs70 = _vs71 = false;
                    _setenv();
                }
            }
            /// <summary>
            /// True only when _setenv found an existing devenv.exe for the current flags.
            /// </summary>
            public bool RunValid
            {
                get { return !(_devenv == null); }
            }
        }

        /// <summary>
        /// Decides whether one folder is a sample: it picks a single project or solution file,
        /// loads screenshot.png and reads readme.txt. The constructor returns early at the first
        /// failed step. IsEntry is true only when the readme text was set, and that happens last.
        /// </summary>
        class SampleEntry
        {
            /// <summary>
            /// Returns null instead of throwing when the folder cannot be listed.
            /// </summary>
            private string[] _filelist(string dirpath, string tmplt)
            {
                string[] result = null;
                try
                { result = Directory.GetFiles(dirpath, tmplt); }
                catch
                { result = null; }
                return result;
            }

            /// <summary>
            /// Removes the excluded names by walking both arrays in step. This expects each
            /// excluded name to appear in files in the same relative order, as two listings of one
            /// folder give. Returns null when both counts are equal, which means every file is
            /// excluded.
            /// </summary>
            private string[] _filterlist(string[] files, string dirpath, string tmplt)
            {
                // remove entries from the files list that appear in the filter list
                if (files == null)
                {
                    return null;
                }
                string[] excludes = _filelist(dirpath, tmplt);
                if (excludes != null && excludes.Length > 0)
                {
                    if (excludes.Length == files.Length)
                    {
                        return null;
                    }
                    // Example: with files a, b, c, d and excludes b, d, a is copied, b is skipped,
                    // c is copied and the two-slot list is full, then d is skipped, giving a, c.
                    string[] newlist = new string[files.Length - excludes.Length];
                    int lastexcludeindex = 0;
                    int filesindex = 0;
                    int newlistindex = 0;
                    while (lastexcludeindex < excludes.Length && filesindex < files.Length)
                    {
                        while (filesindex < files.Length && files[filesindex] != excludes[lastexcludeindex])
                        {
                            newlist[newlistindex++] = files[filesindex++];
                            if (newlistindex >= newlist.Length)
                            {
                                break;
                            }
                        }
                        // at the exclude
                        lastexcludeindex++;
                        filesindex++;
                    }
                    // load the remaining files and return
                    while (filesindex < files.Length && newlistindex < newlist.Length)
                    {
                        newlist[newlistindex++] = files[filesindex++];
                    }
                    return newlist;
                }
                return files;
            }

            public SampleEntry(string dirpath, string IDEVersion, string fileroottemplate, bool imageRequired)
            {
                string[] projFiles = null;
                string excludeProjFileTemplate = null;
                projfile = null;
                ideVersion = IDEVersion;
                // Example: ^Old lists every *.*proj and then removes the files matching Old.*proj.
                if (fileroottemplate[0] == '^')
                {
                    //a fileroottemplate starting with ^ indicates to exclude all matching proj and sln files.
                    excludeProjFileTemplate = fileroottemplate.Substring(1);
                    fileroottemplate = "*";
                }
                projFiles = _filelist(dirpath, fileroottemplate + ".*proj");
                if (excludeProjFileTemplate != null)
                {
                    projFiles = _filterlist(projFiles, dirpath, excludeProjFileTemplate + ".*proj");
                }
                // Solution files are looked for only when no project file remains.
                if (projFiles == null || projFiles.Length < 1)
                {
                    projFiles = _filelist(dirpath, fileroottemplate + ".sln");
                    if (excludeProjFileTemplate != null)
                    {
                        projFiles = _filterlist(projFiles, dirpath, excludeProjFileTemplate + ".sln");
                    }
                }
                // An empty array still goes through the selection below and ends without a
                // project.
                if (projFiles == null)
                {
                    return;
                }
                if (projFiles.Length == 1)
                {
                    projfile = projFiles[0];
                }
                else
                {
                    // With several candidates, the first one whose name contains the IDE version
                    // string is chosen.
                    for (int i = 0; i < projFiles.Length; i++)
                    {
                        string fname = projFiles[i];

                        if (fname.Contains(ideVersion))
                        {
                            projfile = fname;
                            break;
                        }
                    }
                    if (projfile == null)
                    {
                        // Otherwise each lower number is tried in turn. The loop runs while year
                        // is at least 2005 and below 2020 and decrements before testing, so the
                        // last number tested is 2004. A version string that does not parse gives 0
                        // and skips the loop.
                        int year = 0;

                        if (!int.TryParse(ideVersion, out year))
                        {
                            year = 0;
                        }
                        while (projfile == null && year >= 2005 && year < 2020)
                        {
                            year--;
                            string testversion = year.ToString();
                            for (int i = 0; i < projFiles.Length; i++)
                            {
                                string fname = projFiles[i];

                                if (fname.Contains(testversion))
                                {
                                    projfile = fname;
                                    break;
                                }
                            }
                        }
                    }
                    if (projfile == null)
                    {
                        //Remove all incorrect versions from the list
                        for (int i = 0; i < projFiles.Length; i++)
                        {
                            string fname = projFiles[i];
                            // Any name containing 200 or 201 is treated as version-tagged and
                            // dropped, so only untagged files remain.
                            if (fname.Contains("200") || fname.Contains("201"))
                            {
                                projFiles[i] = null;
                            }
                        }
                    }
                    if (projfile == null)
                    {
                        //2002/2003 don't have selection tag in file name.
                        int count = 0;
                        foreach (string fname in projFiles)
                        {
                            if (fname != null)
                            {
                                if (projfile == null)
                                {
                                    projfile = fname;
                                }
                                count++;
                            }
                        }
                        // More than one untagged file is ambiguous, so the folder does not become
                        // an entry.
                        if (projfile == null || count > 1)
                        {
                            projfile = null;
                            return;
                        }
                    }
                }

                // Reached only with projfile set; the remaining steps need only the screenshot and
                // the readme.
                string imgpath = Path.Combine(dirpath, "screenshot.png");
                //--------------------------------------------------------
                if (File.Exists(imgpath))
                {
                    Image img = null;
                    try
                    {
                        img = Image.FromFile(imgpath);
                    }
                    catch
                    {
                        img = null;
                    }
                    // A screenshot that fails to load leaves screenshot null, but the folder can
                    // still become an entry.
                    screenshot = img;
                }
                else if (imageRequired)
                {
                    return;
                }
                // Without readme.txt, readme stays null and IsEntry is false, even when a project
                // and a screenshot were found.
                string readmepath = dirpath + "\\readme.txt";
                if (File.Exists(readmepath))
                {
                    string[] readmeLines = File.ReadAllLines(readmepath);
                    if (readmeLines.Length > 0)
                    {
                        // The first line is the project name, which becomes the table's Name key.
                        // The second line is skipped.
                        projname = readmeLines[0].Trim();
                        // With two lines or fewer, the name also serves as the readme text.
                        if (readmeLines.Length <= 2)
                        {
                            readme = projname;
                        }
                        else
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append(readmeLines[2]);
                            string rline;
                            // Lines from the fourth one on are joined. An empty line adds two line
                            // breaks, a line starting with a space is added followed by a break,
                            // and any other line is appended with nothing in between. Example:
                            // Intro, more, an empty line and " - item" give "Intromore", two
                            // breaks, then " - item" and a break.
                            for (int index = 3; index < readmeLines.Length; index++)
                            {
                                rline = readmeLines[index];
                                if (rline.Length == 0)
                                {
                                    sb.AppendLine("");
                                }
                                if (rline.Length == 0 || rline[0] == ' ')
                                {
                                    sb.AppendLine(rline);
                                }
                                else
                                {
                                    sb.Append(rline);
                                }
                            }
                            readme = sb.ToString();
                        }
                    }
                }
            }
            //--------------------------------------
            // properties
            //
            public bool IsEntry
            {
                get { return (readme != null); }
            }
            public string ReadmeText
            {
                get { return readme; }
            }
            public string ProjName
            {
                get { return projname; }
            }
            public string ProjFile
            {
                get { return projfile; }
            }
            public Image ScreenShot
            {
                get { return screenshot; }
            }
            //--------------------------------------
            // fields
            //
            private string readme, projfile, projname, ideVersion;
            private Image screenshot;
        }

        /// <summary>
        /// Passes a message it builds straight to the base WndProc, so the message is handled at
        /// once on the calling thread without passing through the window's message queue.
        /// </summary>
        internal class C1TableLayoutPanel : TableLayoutPanel
        {
            public void SendMessage(int msg, int wparm, int lparm)
            {
                Message m = new Message();
                m.LParam = (IntPtr)lparm;
                m.WParam = (IntPtr)wparm;
                m.Msg = msg;
                base.WndProc(ref m);
            }
        }
        #endregion
        //--------------------------------------------------------------------------------
        //--------------------------------------------------------------------------------
        public SampleLoader(MainRibbonForm form, DataTable table)
        {
            // vsEnv is created by its field initializer before this body runs, so the -v flags
            // below can set it.
            _form = form;
            _table = table;
            //--------------------------------------
            string[] args = Environment.GetCommandLineArgs();
            // Set by the first directory argument and used below for the default caption.
            string defaultPath = null;
            //--------------------------------------
            for (int index = 1; index < args.Length; index++)
            {
                // Index 0 of the array is the program path, so parsing starts at 1. Arguments act
                // in order: each directory is processed as soon as it is met, so -v, -f and -ni
                // affect only the directories that come after them. IdeVersion is also fixed by
                // the first directory processed.
                if (args[index] == "-debug")
                {
                    System.Diagnostics.Debugger.Break();
                }
                else if (args[index].StartsWith("-t"))
                {
                    // Example: -tGrid gives the caption "Samples of Grid" and the title Grid.
                    _form.Text = "Samples of " + args[index].Substring(2);
                    _title = args[index].Substring(2);
                }
                else if (args[index].StartsWith("-v"))
                {
                    // Example: -v9.0 selects VS90, and -v7 sets both VS70 and VS71. A value that
                    // matches no case changes nothing.
                    string passedRev = args[index].Substring(2);
                    if (passedRev == "7.0")
                    {
                        vsEnv.VS70 = true;
                    }
                    else if (passedRev == "7.1")
                    {
                        vsEnv.VS71 = true;
                    }
                    else if (passedRev == "7")
                    {
                        // VS71's setter does not clear _vs70, so both flags stay set and _setenv
                        // takes its combined branch.
                        vsEnv.VS70 = true;
                        vsEnv.VS71 = true;
                    }
                    else if (passedRev == "8" || passedRev == "8.1")
                    {
                        vsEnv.VS80 = true;
                    }
                    else if (passedRev == "9" || passedRev.StartsWith("9."))
                    {
                        vsEnv.VS90 = true;
                    }
                    else if (passedRev == "10" || passedRev.StartsWith("10."))
                    {
                        vsEnv.VS100 = true;
                    }
                }
                else if (args[index].StartsWith("-f"))
                {
                    _fileprojecttemplate = args[index].Substring(2);
                }
                else if (args[index] == "-ni")
                {
                    _imageRequired = false;
                }
                else
                {
                    // Every argument that is not a flag is scanned, and the first one also names
                    // the form.
                    if (defaultPath == null)
                    {
                        defaultPath = args[index];
                    }
                    ProcessDirectory(args[index]);
                }
            }
            // With no directory argument, the current folder is scanned.
            if (defaultPath == null)
            {
                defaultPath = Directory.GetCurrentDirectory();
                ProcessDirectory(defaultPath);
            }
            if (_form.Text == null || _form.Text.Length == 0)
            {
                // Example: C:\Samples\Grid gives "Samples of Grid". A path ending in a separator
                // gives an empty name.
                _form.Text = "Samples of " + defaultPath.Substring(defaultPath.LastIndexOf(Path.DirectorySeparatorChar) + 1);
            }
        }
        //--------------------------------------------------------------------------------
        //--------------------------------------------------------------------------------
        VSEnvironment vsEnv = new VSEnvironment(new PrepDevenvHandler(SampleLoader.PrepEnv));
        //--------------------------------------------
        // private methods
        //
        /// <summary>
        /// Add web.config Assembly attributes if there is an aspx assembly section.
        /// </summary>
        /// <param name="fpath">Path to the solution file in the sample project directory</param>
        /// <param name="vsRev">Revision of visual studio (must be 80, 90 or 100)</param>
        static private void PrepEnv(string fpath, string vsRev)
        {
            if (vsRev == "80" || vsRev == "90" || vsRev == "100")
            {
                if (fpath.ToLower().EndsWith(".sln"))
                {
                    FileInfo sfi = new FileInfo(fpath);
                    DirectoryInfo di = sfi.Directory;
                    // Only a solution whose folder has no project file at its top level gets
                    // assemblies copied; any other solution returns without work.
                    FileInfo[] fis = di.GetFiles("*.*proj", SearchOption.TopDirectoryOnly);
                    // find all pages with the proper assembly tag - requires parsing aspx files.
                    if (fis == null || fis.Length == 0)
                    {
                        // Pages in every subfolder are read, but licenses.licx, web.config and Bin
                        // are taken from the solution's own folder.
                        fis = di.GetFiles("*.aspx", SearchOption.AllDirectories);
                        if (fis != null && fis.Length > 0)
                        {
                            C1AssemblyList assemblyList = new C1AssemblyList();
                            assemblyList.LoadAspx(fis);
                            assemblyList.LoadLicx(sfi.DirectoryName + "\\licenses.licx");
                            assemblyList.LoadWebConfig(sfi.DirectoryName + "\\web.config");
                            // Nothing is located or copied when no names were found.
                            if (assemblyList.Count > 0)
                            {
                                assemblyList.GetSources(vsRev);
                                assemblyList.SaveToBin(sfi.DirectoryName + "\\Bin");                                
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A .csproj counts as C#. A .sln counts as C# when any .cs file exists anywhere under its
        /// folder, and as not C# if that search throws. Any other path is judged by a \cs\ folder
        /// in it. A .sln can therefore count as both C# and VB.
        /// </summary>
        private bool isCSharp(string projfile)
        {
            if (projfile.ToLower().EndsWith(".csproj"))
            {
                return true;
            }
            else if (projfile.ToLower().EndsWith(".sln"))
            {
                try
                {
                    string path = System.IO.Directory.GetParent(projfile).FullName;
                    string[] files = Directory.GetFiles(path, "*.cs", SearchOption.AllDirectories);
                    return (files != null && files.Length > 0);
                }
                catch
                {
                }
            }
            // fall back to file path matching
            else if (projfile.ToLower().Contains(@"\cs\"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Uses the same rules as isCSharp, with .vbproj files, .vb files and a \vb\ folder.
        /// </summary>
        private bool isVB(string projfile)
        {
            if (projfile.ToLower().EndsWith(".vbproj"))
            {
                return true;
            }
            else if (projfile.ToLower().EndsWith(".sln"))
            {
                try
                {
                    string path = System.IO.Directory.GetParent(projfile).FullName;
                    string[] files = Directory.GetFiles(path, "*.vb", SearchOption.AllDirectories);
                    return (files != null && files.Length > 0);
                }
                catch
                {                    
                }
            }
            else if (projfile.ToLower().Contains(@"\vb\"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Merges the entry into the row with the same Name, so C# and VB projects of one sample
        /// found in different folders share a row. A new name adds a row.
        /// </summary>
        private void LoadSampleInTable(SampleEntry se)
        {
            // Single quotes are doubled for the filter expression: It's Grid becomes 'It''s Grid'.
            // A null name is searched as an empty string.
            DataRow[] rows = _table.Select("Name = '" + (se.ProjName ?? "").Replace("'", "''") + "'");
            string language = "";
            bool checkVB = isVB(se.ProjFile);
            bool checkCS = isCSharp(se.ProjFile);
            string vbpath = "";
            string cspath = "";
            if (checkCS)
            {
                language = "C#";
                cspath = se.ProjFile;
            }
            if (checkVB)
            {
                if (language != "")
                {
                    language += "/";
                }
                language += "VB.NET";
                vbpath = se.ProjFile;
            }
            if (rows.Length == 0)
            {
                // The values are positional, so their order must match the table's column order.
                _table.Rows.Add(
                    new object[] { se.ProjName, // the name of the sample
                    language,                   // a string that's either VB.NET, C#, or VB/C#
                    se.ScreenShot != null ? "Yes" : "", // is there a screen shot
                    checkVB,                    // is there a VB project
                    checkCS,                    // is there a C# project
                    se.ReadmeText,              // the text
                    se.ScreenShot,              // the screen shot
                    vbpath,                     // the VB project file path
                    cspath                     // the C# project file path
                });
            }
            else
            {
                // there may be more than one project in the sample - check to see if we've already located a screen shot
                // and don't overwrite read me text if there already is some
                if (string.IsNullOrEmpty(rows[0]["Readme"] as string))
                {
                    rows[0]["Readme"] = se.ReadmeText;
                }
                // Only a DBNull screenshot is replaced, so the first screenshot found is kept.
                if (rows[0]["Screenshot"] is System.DBNull && se.ScreenShot != null)
                {
                    rows[0]["Screenshot"] = se.ScreenShot;
                    rows[0]["HasScreenshot"] = "Yes";
                }
                // update the language selection
                language = rows[0]["Language"] as string;
                // Example: a row holding C#, merged with a VB-only entry, gives C#/VB.NET.
                if (language != "")
                {
                    language += "/";
                }
                if (checkCS)
                {
                    language += "C#";
                    rows[0]["CS"] = checkCS;    // true
                    rows[0]["CSProjFile"] = cspath;
                }
                if (checkVB)
                {
                    if (checkCS)
                    {
                        language += "/";
                    }
                    language += "VB.NET";
                    rows[0]["VB"] = checkVB;    // true
                    rows[0]["VBProjFile"] = vbpath;
                }
                rows[0]["Language"] = language;
            }
        }

        /// <summary>
        /// Depth-first search. A folder that forms an entry is loaded and its subfolders are not
        /// searched; for any other folder, each subfolder is processed. Folders that cannot be
        /// listed are skipped.
        /// </summary>
        private void ProcessDirectory(string dirpath)
        {
            SampleEntry se = null;
            string IDEVersion = vsEnv.IdeVersion;
            if (_fileprojecttemplate != null)
            {
                se = new SampleEntry(dirpath, IDEVersion, _fileprojecttemplate, _imageRequired);
            }
            else
            {
                // Without -f, the pattern is the IDE version between wildcards, so only project
                // and solution names containing that version string are listed.
                se = new SampleEntry(dirpath, IDEVersion, "*" + IDEVersion + "*", _imageRequired);
            }
            if (se != null && se.IsEntry)
            {
                LoadSampleInTable(se);
            }
            else
            {
                string[] dirs = null;
                try { dirs = Directory.GetDirectories(dirpath); }
                catch { dirs = null; }
                if (dirs != null && dirs.Length > 0)
                {
                    foreach (string path in dirs)
                    {
                        ProcessDirectory(path);
                    }
                }
            }
        }

        //--------------------------------------------------------------------------------
        // public methods
        //
        public void Launch(string path)
        {
            // A message box is shown instead when the path is null or no devenv.exe was found for
            // the selected revision.
            if (path != null && vsEnv.RunValid)
            {
                vsEnv.RunDevenv(path);
            }
            else
            {
                MessageBox.Show("Unable to Launch sample.");
            }
        }
    }
}
