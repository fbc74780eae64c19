/*
 * Turns call results and row sequences into TableResult objects. A CallResult is unwrapped into
 * rows and passed along as the error source, and its column captions and number formats come from
 * its FieldsProvider, so tables built from failed calls still carry the call's errors.
 */
using Common;
using RennoTra.Common;
using RennoTra.Models;
using Efir.DataHub.Models.Models;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Helpers
{
    public static class TableResultExtensions
    {
        public static TableResult GetTableResult(this CallResult source)
        {
            // A failed call, or a result reporting HasError, gives a table with no rows that keeps
            // the call for its messages.
            if (source.Fail)
            {
                return new TableResult(source, source.TableType);
            }
            if (source.Value is IResult res)
            {
                return res.HasError
                    ? new TableResult(source, source.TableType)
                    : res.Items.GetTableResult(source);
            }
            else if (source.Value is IEnumerable<object> enumerable)
            {
                return enumerable.GetTableResult(source);
            }

            // Any other single value becomes a one-row table.
            var list = new List<object> { source.Value };
            return list.GetTableResult(source);
        }

        public static TableResult GetTableResult(this CallResult source, IEnumerable<string> fields)
        {
            // Unlike the overload above, this one checks Success rather than Fail, and it expects
            // Value itself to be the row sequence.
            if (!source.Success)
            {
                return new TableResult(source);
            }

            return (source.Value as IEnumerable<object>).GetTableResult(source, fields);
        }

        /// <summary>
        /// A table of the rows alone, with no call whose errors it would carry.
        /// </summary>
        public static TableResult GetTableResult(this IEnumerable<object> source)
        {
            return source.GetTableResult((IErrorMessage)null);
        }

        public static TableResult GetTableResult(this IEnumerable<object> source, IErrorMessage callInfo)
        {
            // Column metadata is attached only when the error source is a CallResult; plain error
            // messages and the null used above give none.
            return new TableResult(source, callInfo, callInfo is CallResult result ? result.GetColumnsInfo() : null);
        }

        public static TableResult GetTableResult(this IEnumerable<object> source, IErrorMessage callInfo, IEnumerable<string> fields)
        {
            return new TableResult(source, callInfo, fields, callInfo is CallResult result ? result.GetColumnsInfo() : null);
        }

        public static TableResult WithoutColumns(this TableResult table, params string[] exclude)
        {
            // The params form lets callers list the excluded column names inline.
            return table.WithoutColumns(exclude);
        }

        public static IEnumerable<TableResultColumn> GetColumnsInfo(this CallResult source)
        {
            // With no FieldsProvider there is no column metadata, and the table builder receives
            // null.
            if (source.FieldsProvider == null)
                return null;

            // The provider's fields for the call's table type are expected to be BaseColumns; each
            // one supplies the code, Russian caption and number format of a column.
            var fields = source.FieldsProvider.GetFields(source.TableType) as IEnumerable<BaseColumns>;
            return fields.Select(c => new TableResultColumn(c.Code, c.CommentRus, c.NumberFormat));
        }
    }
}
