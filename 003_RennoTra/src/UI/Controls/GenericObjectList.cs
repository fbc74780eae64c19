using System;
using RennoTra.Forms;

namespace RennoTra.UI.Controls
{
    /// <summary>
    /// Редактор именованных списков кодов.
    /// </summary>
    internal interface IObjectListEditor : IListEditor<TypedId>
    {
    }

    /// <summary>
    /// Именованный список с идентификатором для выпадающего списка.
    /// </summary>
    internal class GenericObjectList : IListEditorItem
    {
        private readonly long _id;
        private readonly string _name;

        public GenericObjectList(long id, string name)
        {
            _id = id;
            _name = name;
        }

        public long GetId() => _id;

        public string GetName() => _name;
    }
}
