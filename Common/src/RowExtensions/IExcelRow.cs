namespace Common.RowExtensions
{
	/// <summary>
	/// Признак модели, которая выводится на лист одной строкой: значения её свойств становятся
	/// ячейками строки (см. <see cref="RowExtensions.GetValuesArray(object, System.Collections.Generic.IEnumerable{string}, System.Collections.Generic.Dictionary{string, System.Reflection.PropertyInfo})"/>)
	/// </summary>
	public interface IExcelRow
	{
	}
}
