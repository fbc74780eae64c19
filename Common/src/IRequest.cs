/*
 * A request bound to its calling cell, carrying error text, warnings and call info.
 */
using System.Collections.Generic;
using ExcelDna.Integration;

namespace Common
{
	public interface IRequest : IErrorMessage
	{
		string Error { get; set; }
		ExcelReference Caller { get; }

		List<string> Warnings { get; set; }

		void Protect(ref object value);

		CallInfo CallInfo { get; set; }
	}
}
