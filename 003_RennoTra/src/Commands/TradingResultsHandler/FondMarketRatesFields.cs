/*
 * Lists the columns of FondMarketRatesTable as a two-column table of property name and caption,
 * with captions read from the ExcelColumn attributes. The work is synchronous and is returned as a
 * completed task.
 */
using Common;
using Efir.DataHub.Models.Models;
using RennoTra.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.TableExtensions;

namespace RennoTra.Commands.TradingResultsHandler
{
    class FondMarketRatesFields : IListUpdateCommand
    {
        public Task<ListObjectUpdateOptions> GetUpdateOptionsAsync()
        {
            var options = new ListObjectUpdateOptions(GetFieldDescriptions<FondMarketRatesTable>())
            {
                CaptionsUsage = DataUsage.InOutputModifications | DataUsage.InListCreator,
                AutoFitColumns = true
            };

            return Task.FromResult(options);
        }

        /// <summary>
        /// Pairs each property name with the Name of its column attribute; the sequence is lazy and
        /// is enumerated only when the options consume it.
        /// </summary>
        private static IEnumerable<FieldDescription> GetFieldDescriptions<T>() where T : IFields
            => ExcelTableReader.GetNameToCaptionMap(typeof(T).GetProperties())
                .Select(kv =>
                    new FieldDescription
                    {
                        Name = kv.Key,
                        Description = kv.Value.Name
                    });

        /// <summary>
        /// Its ExcelColumn attributes supply the two output captions.
        /// </summary>
        private class FieldDescription : IFields
        {
            [ExcelColumn("Поле")]
            public string Name { get; set; }

            [ExcelColumn("Описание")]
            public string Description { get; set; }
        }
    }
}
