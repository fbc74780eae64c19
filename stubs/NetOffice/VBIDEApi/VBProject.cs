// Stand-in for NetOffice.VBIDEApi: the VBA project of an in-memory workbook (its modules and its
// references to type libraries). The in-memory Excel runs no VBA; a workbook's project starts empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace NetOffice.VBIDEApi
{
    public class VBProject : COMObject
    {
        public VBComponents VBComponents { get; } = new VBComponents();
        public References References { get; } = new References();
    }

    public class VBComponents : COMObject, IEnumerable<VBComponent>
    {
        private readonly List<VBComponent> _list = new List<VBComponent>();
        public int Count => _list.Count;

        public VBComponent Add(object componentType)
        {
            var c = new VBComponent("Module" + (_list.Count + 1));
            _list.Add(c);
            return c;
        }

        public IEnumerator<VBComponent> GetEnumerator() => _list.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class VBComponent : COMObject
    {
        internal VBComponent(string name) { Name = name; }
        public string Name { get; set; }
        public CodeModule CodeModule { get; } = new CodeModule();
    }

    /// <summary>The code of a module, line by line.</summary>
    public class CodeModule : COMObject
    {
        private readonly List<string> _lines = new List<string>();
        public int CountOfLines => _lines.Count;

        public void AddFromString(string code) => _lines.AddRange(code.Replace("\r\n", "\n").Split('\n'));

        /// <summary>Whether the text is in lines startLine..endLine (0 or less: from the first line, to the last).</summary>
        public bool Find(string target, int startLine, int startColumn, int endLine, int endColumn, bool wholeWord = false, bool matchCase = false, bool patternSearch = false)
        {
            var cmp = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            int from = Math.Max(1, startLine), to = endLine <= 0 ? _lines.Count : Math.Min(endLine, _lines.Count);
            return _lines.Skip(from - 1).Take(Math.Max(0, to - from + 1)).Any(l => l.IndexOf(target, cmp) >= 0);
        }
    }

    public class References : COMObject, IEnumerable<Reference>
    {
        private readonly List<Reference> _list = new List<Reference>();
        public int Count => _list.Count;

        public Reference AddFromFile(string fileName)
        {
            var r = new Reference(fileName);
            _list.Add(r);
            return r;
        }

        public void Remove(Reference reference) => _list.Remove(reference);

        public IEnumerator<Reference> GetEnumerator() => _list.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Reference : COMObject
    {
        private readonly string _path;
        internal Reference(string path) { _path = path; Name = Path.GetFileNameWithoutExtension(path); }

        public string Name { get; }

        /// <summary>The type library's GUID; the stand-in reads no type library, so it is empty.</summary>
        public string Guid { get; } = "";

        /// <summary>The library's file; reading it fails when the file is gone.</summary>
        public string FullPath => File.Exists(_path) ? _path : throw new COMException($"The referenced library '{_path}' is missing.");

        public bool IsBroken => !File.Exists(_path);
    }
}
