// Stand-in for NetOffice.OfficeApi's DocumentProperties and DocumentProperty: the custom document
// properties of an in-memory workbook.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using NetOffice.OfficeApi.Enums;

namespace NetOffice.OfficeApi
{
    public class DocumentProperties : COMObject, IEnumerable<DocumentProperty>
    {
        private readonly List<DocumentProperty> _list = new List<DocumentProperty>();

        public int Count => _list.Count;

        public DocumentProperty this[object index] => (index is string n
            ? _list.FirstOrDefault(p => p.Name.Equals(n, StringComparison.OrdinalIgnoreCase))
            : _list.ElementAtOrDefault(Convert.ToInt32(index) - 1)) ?? throw new COMException($"Property '{index}' not found.");

        public DocumentProperty Add(string name, bool linkToContent, object type = null, object value = null, object linkSource = null)
        {
            if (_list.Any(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase))) throw new COMException($"The property '{name}' already exists.");
            // The linkToContent and linkSource arguments are ignored, so no property is ever
            // linked to content, unlike Office, where a linked property takes its value from its
            // source.
            var p = new DocumentProperty(this, name) { Type = type == null ? MsoDocProperties.msoPropertyTypeString : (MsoDocProperties)Convert.ToInt32(type), Value = value };
            _list.Add(p);
            return p;
        }

        internal void Remove(DocumentProperty p) => _list.Remove(p);

        public IEnumerator<DocumentProperty> GetEnumerator() => _list.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DocumentProperty : COMObject
    {
        private readonly DocumentProperties _owner;
        internal DocumentProperty(DocumentProperties owner, string name) { _owner = owner; Name = name; }
        public string Name { get; }
        public object Value { get; set; }
        public MsoDocProperties Type { get; set; }
        public void Delete() => _owner.Remove(this);
    }
}
