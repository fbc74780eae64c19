/*
 * Describes a table of records for output: its data, formats, header mode, orientation, size and
 * the usage modes of fields, captions and comments. TableExtensions relies on Width, Height,
 * ShowHeader, HeaderBeforeFormula, Orientation and GetDataArray to place and join tables.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Efir.DataHub.Models.Models;

namespace Common.TableExtensions
{
	public interface ITableDefinition
	{
		IList<IFields> Data { get; }
		IEnumerable<string> Formats { get; }
		ShowHeader ShowHeader { get; }
		Orientation Orientation { get; }
		bool WithNulls { get; }
		bool HeaderBeforeFormula { get; }
		int Width { get; }
		int Height { get; }
		/// <summary>
		/// JoinArrays indexes this result as [h &lt; Height, w &lt; Width], so it must be at least
		/// Height by Width.
		/// </summary>
		object[,] GetDataArray();
		object[,] GetDataArrayNoHeader();
		object GetFirstValue(object nullReplacement = null);
		Type DataType { get; }
		bool HeaderUppercase { get; }
		Dictionary<string, PropertyInfo> Properties { get; }
		DataUsage FieldsUsage { get; }
		DataUsage CaptionsUsage { get; }
		DataUsage CommentsUsage { get; }
		bool ShowComments { get; }
		int CommentsLocation { get; }
		IEnumerable<string> GetFields();
		IEnumerable<string> GetCaptions();
		IEnumerable<string> GetComments();

	}

	/// <summary>
	/// Таблица записей типа <typeparamref name="T"/>
	/// </summary>
	public interface ITableDefinition<T> : ITableDefinition
	{
	}
}
