/*
 * Holds one column's name, position, value type, nullability, description and format, with a link
 * back to its owning table through IParentTable. The internal constructor fills everything when a
 * table builds its columns. The public one sets only name, description and format and leaves
 * Parent null and Ordinal at 0, for entries that supply descriptions and formats by name.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RennoTra.Common
{
	/// <summary>
	/// Информация об одном поле таблицы данных
	/// </summary>
	[Description("Модель колонки данных универсальной таблицы")]
    [ComVisible(true)]
    [Guid("7FCED3B0-C58C-4E99-A18A-F9F0135696CB")]
    [ClassInterface(ClassInterfaceType.None)]
    public class TableResultColumn : ITableResultColumn
	{
        #region Constructors

        internal TableResultColumn(IParentTable parent, string name, int ordinal, TableColumnType type, bool isNullable,
            string description, string format)
        {
            Parent = parent;
            Name = name;
            Ordinal = ordinal;
            Type = type;
            IsNullable = isNullable;
            Description = description;
            Format = format;
        }

        public TableResultColumn(string name, string description, string format)
		{
			Name = name;
            Description = description;
            Format = format;
        }

        #endregion

        #region Internal properties

        /// <summary>
        /// Lets a column reach its table's call info.
        /// </summary>
        internal IParentTable Parent { get; set; }

		#endregion

		#region Public properties

		[Description("Название колонки")]
		public string Name { get; set; }

		[Description("Индекс колонки в таблице (от 0)")]
		public int Ordinal { get; set; }

		[Description("Тип данных, хранящихся в колонке")]
		public TableColumnType Type { get; set; }

		[Description("Может ли колонка быть NULL")]
		public bool IsNullable { get; set; }

		[Description("Описание колонки")]
		public string Description { get; set; }

        [Description("Формат колонки")]
        public string Format { get; set; }
		#endregion
	}
}
