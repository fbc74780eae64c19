// Stand-in for NetOffice.ExcelApi.Name and Names: defined names of an in-memory workbook,
// scoped to the workbook or to one sheet, referring to a formula such as =Sheet1!$A$1:$B$2.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace NetOffice.ExcelApi
{
    /// <summary>Holds Name's own Name property (a C# type cannot declare a member of its own name).</summary>
    public abstract class _Name : COMObject
    {
        internal BookData Book;
        internal SheetData Sheet;
        internal string ShortName;

        /// <summary>"Sheet1!name" for a sheet-level name, else the name.</summary>
        public string Name => Sheet == null ? ShortName : A1.SheetPrefix(null, Sheet.Name) + ShortName;
    }

    public class Name : _Name
    {
        internal Name(BookData book, SheetData sheet, string name, string refersTo)
        {
            Book = book; Sheet = sheet; ShortName = name; RefersTo = refersTo;
        }

        public string NameLocal => Name;
        public string RefersTo { get; set; }
        public string RefersToLocal { get => RefersTo; set => RefersTo = value; }
        public string Value { get => RefersTo; set => RefersTo = value; }
        public bool Visible { get; set; } = true;
        public object Parent => (object)Sheet?.W ?? Book.W;

        /// <summary>The range the name refers to; a name of a constant or formula refers to no range.</summary>
        public Range RefersToRange => Book.App.W.ResolveAddress(RefersTo, Sheet ?? Book.ActiveSheet) ?? throw new COMException($"The name '{ShortName}' does not refer to a range.");

        public void Delete() => Book.Names.Remove(this);
    }

    public class Names : COMObject, IEnumerable<Name>
    {
        private readonly BookData _book;
        private readonly SheetData _sheet;
        internal Names(BookData book, SheetData sheet) { _book = book; _sheet = sheet; }

        private List<Name> List => _book.Names.Where(n => _sheet == null || n.Sheet == _sheet).ToList();

        public int Count => List.Count;

        /// <summary>A name by its text or 1-based position.</summary>
        public Name this[object index, object indexLocal = null, object refersTo = null] => (index is string s
            ? List.FirstOrDefault(n => n.Name.Equals(s, StringComparison.OrdinalIgnoreCase) || n.ShortName.Equals(s, StringComparison.OrdinalIgnoreCase))
            : List.ElementAtOrDefault(Convert.ToInt32(index) - 1)) ?? throw new COMException($"Name '{index}' not found.");

        /// <summary>Adds or replaces a name; refersTo is a range or a formula text. "Sheet!name" makes a sheet-level name.</summary>
        public Name Add(object name = null, object refersTo = null, object visible = null, params object[] more)
        {
            var text = (string)name;
            var sheet = _sheet;
            var bang = text.LastIndexOf('!');
            if (bang > 0)
            {
                var sheetName = text.Substring(0, bang).Trim('\'');
                sheet = _book.Sheets.FirstOrDefault(x => x.Name.Equals(sheetName, StringComparison.OrdinalIgnoreCase)) ?? throw new COMException($"Sheet '{sheetName}' not found.");
                text = text.Substring(bang + 1);
            }
            if (string.IsNullOrWhiteSpace(text) || A1.TryParseAreas(text, out _) || !(char.IsLetter(text[0]) || text[0] == '_' || text[0] == '\\'))
                throw new COMException($"The name '{text}' is not valid.");
            var target = refersTo is Range r ? "=" + r.GetAddress(true, true, false).Insert(0, A1.SheetPrefix(null, r.S.Name))
                : refersTo is string s ? (s.StartsWith("=") ? s : "=" + s) : "=" + A1.Text(refersTo);
            _book.Names.RemoveAll(n => n.Sheet == sheet && n.ShortName.Equals(text, StringComparison.OrdinalIgnoreCase));
            var added = new Name(_book, sheet, text, target) { Visible = visible as bool? ?? true };
            _book.Names.Add(added);
            return added;
        }

        public IEnumerator<Name> GetEnumerator() => List.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
